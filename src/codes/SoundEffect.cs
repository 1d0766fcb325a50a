/*
 * Plays the program's audio through NAudio along three paths. Sequential steps round-robin through
 * sound files that Folderload collects from a soundset folder, using soundPlayer2. The cue methods
 * play embedded MP3 resources through soundPlayer3, which each call replaces. PlayAudio feeds
 * 16-bit PCM from cameras into per-camera buffers, which are mixed into one output started in the
 * constructor. Folderload must run before Sequential is called with a non-negative argument, since
 * wavFiles is only filled there.
 */
using AForge.Video.DirectShow;
using LibreHardwareMonitor.Hardware;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using OpenCL.Net;
using System.Net.Mail;
using System.Timers;

namespace cctv7.codes;


public class SoundEffect
{
    private Form1 forminstance;

    /// <summary>
    /// Read only by beep, which skips a cue while this is true and soundPlayer3 exists; set true
    /// when a beep starts and cleared by its PlaybackStopped handler.
    /// </summary>
    private bool isplaying = false;
    public List<WaveOutEvent> soundPlayer;

    /// <summary>
    /// Player for the current Sequential file; each Sequential call stops and disposes it before
    /// creating the next.
    /// </summary>
    private WaveOutEvent? soundPlayer2;
    /// <summary>
    /// Position of the next file to play within the current folder list; wraps to 0 once it passes
    /// Sequentialcnttotal.
    /// </summary>
    private int Sequentialcnt = 0;
    /// <summary>
    /// Last valid position in the current folder list, that is, its file count minus one.
    /// </summary>
    private int Sequentialcnttotal = 0;
    public List<WaveStream> soundmemoryStream;
    /// <summary>
    /// Player shared by all the embedded-resource cues; most of them stop and dispose it before
    /// assigning a new one.
    /// </summary>
    private WaveOutEvent? soundPlayer3;

    /// <summary>
    /// Continuous output for the camera mixer; it is started once and keeps running.
    /// </summary>
    private WaveOutEvent _waveOut;
    private BufferedWaveProvider bufferedWaveProvider;
    private MixingSampleProvider mixer;
    /// <summary>
    /// Folder index used by the previous Sequential call; a different index restarts the
    /// round-robin at the first file.
    /// </summary>
    private int instrumentkindcntbefore = 0;
    /// <summary>
    /// Rotation position for beep(-1), wrapping after the 19 beep resources; secustablized also
    /// overwrites it with its random pick, so the next rotation continues from there.
    /// </summary>
    private int index = 0;
    private Dictionary<int, BufferedWaveProvider> channelBuffers; // 카메라 인덱스와 BufferedWaveProvider 매핑
    /// <summary>
    /// One list of sound file paths per folder slot, filled by Folderload; null until the soundset
    /// folder is first found.
    /// </summary>
    private List<List<string>> wavFiles;
    /// <summary>
    /// Slot in wavFiles that CreateTreeItemForFolder currently adds files to.
    /// </summary>
    private int folderIndex = 0;

    public SoundEffect(Form1 form1)
    {
        forminstance = form1;

        // 8 kHz mono float matches what Pcm16BitToSampleProvider yields from the camera buffers in
        // PlayAudio, and MixingSampleProvider accepts only inputs of its own format. ReadFully
        // makes the mixer return silence when it has no inputs, so the output started below never
        // stops for lack of data.
        mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(8000, 1));
        mixer.ReadFully = true;

        // WaveOutEvent 설정
        _waveOut = new WaveOutEvent();
        _waveOut.Init(mixer);
        _waveOut.Play();
        channelBuffers = new Dictionary<int, BufferedWaveProvider>();
    }

    public void Sequential(int i)//악기 종류
    {
        try
        {
            // Negative values are passed on as beep indexes: -1 plays the next rotating cue, while
            // lower values make beep's list lookup throw, which the catch below logs.
            if (i < 0)
                beep(i);

            else
            {
                // Clamped to Count-2 because the highest list is left without files (see
                // CreateTreeItemForFolder); with 3 lists, any i above 1 becomes 1. If wavFiles is
                // still null, Count throws and the catch logs it.
                if (i > wavFiles.Count() - 2)
                {
                    i = wavFiles.Count() - 2;
                }

                if (soundPlayer2 != null)
                {
                    soundPlayer2.Stop();
                    soundPlayer2.Dispose();
                    soundPlayer2 = null;
                }
                isplaying = true;

                if (instrumentkindcntbefore != i)
                {
                    if (wavFiles == null) return;
                    Sequentialcnt = 0;
                    instrumentkindcntbefore = i;
                    Sequentialcnttotal = wavFiles[i].Count() - 1;

                }

                if (i < wavFiles.Count() - 1)
                {
                    // Covers the first call with i 0: instrumentkindcntbefore starts at 0, so the
                    // block above is skipped and the total would otherwise stay 0.
                    if (Sequentialcnttotal == 0)//악기 종류가 바꼇을 때 업데이트용
                        Sequentialcnttotal = wavFiles[i].Count() - 1;

                    // Round-robin wrap: a folder of 3 files gives a total of 2, so calls play
                    // positions 0, 1, 2, then 3 exceeds 2 and playback restarts at 0. An empty
                    // folder gives -1, and the lookup below throws into the catch.
                    if (Sequentialcnt > Sequentialcnttotal) Sequentialcnt = 0;
                    // A file with the .wav extension is opened as WAV; everything else is decoded
                    // as MP3.
                    soundPlayer2 = CreatePlayer(new MemoryStream(File.ReadAllBytes(wavFiles[i][Sequentialcnt])), Path.GetExtension(wavFiles[i][Sequentialcnt]).Equals(".wav", StringComparison.OrdinalIgnoreCase));

                    soundPlayer2.Play();

                    Sequentialcnt++;
                    // WaveOutEvent.Play returns without waiting for playback to finish, so the
                    // flag is cleared right away and does not hold beep back during a Sequential
                    // file.
                    isplaying = false;
                }
            }
        }
        catch (Exception ex)
        {
            forminstance.errorlog("시퀀샬 사운드 플레이중 에러 : " + ex.ToString());
        }
    }


    private void soundPlayer2_PlaybackStopped(object? sender, StoppedEventArgs e)
    {
            isplaying = false;
            soundPlayer2.PlaybackStopped -= soundPlayer2_PlaybackStopped;
            soundPlayer2.Stop();
            soundPlayer2.Dispose();
            soundPlayer2 = null;
       
    }



    public void systemprepared()
    {
        // Only the newest cue should be heard, so the one already playing is stopped and released
        // before it is replaced.
        if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
        soundPlayer3 = CreatePlayer(new MemoryStream(Resource1.sysprepare), false);
        Task.Run(() =>
        {
            soundPlayer3.Play();
        });
    }

    public void sensed()
    {
        if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
        soundPlayer3 = CreatePlayer(new MemoryStream(Resource1.enemy), false);
        Task.Run(() =>
        {
            soundPlayer3.Play();
        });
    }
    public void beep(int i)
    {
        // Skips the cue only when a previous player exists and is flagged as playing.
        if (soundPlayer3 != null)
            if (isplaying) return;

        List<MemoryStream> memoryresource = new List<MemoryStream>();
        memoryresource.Add(new MemoryStream(Resource1.hehehe));
        memoryresource.Add(new MemoryStream(Resource1.channelopen));
        memoryresource.Add(new MemoryStream(Resource1.afirtivesir));
        memoryresource.Add(new MemoryStream(Resource1.sysprepare));
        memoryresource.Add(new MemoryStream(Resource1.enemy));
        memoryresource.Add(new MemoryStream(Resource1.greetingscommand));
        memoryresource.Add(new MemoryStream(Resource1.itisgooddaytodie));
        memoryresource.Add(new MemoryStream(Resource1.reset));
        memoryresource.Add(new MemoryStream(Resource1.securityfeldstablize));
        memoryresource.Add(new MemoryStream(Resource1.successed));
        memoryresource.Add(new MemoryStream(Resource1.sysprepare));
        memoryresource.Add(new MemoryStream(Resource1.systemfunctonal));
        memoryresource.Add(new MemoryStream(Resource1.systemhasarrived));
        memoryresource.Add(new MemoryStream(Resource1.systemonline));
        memoryresource.Add(new MemoryStream(Resource1.systemsuccess));
        memoryresource.Add(new MemoryStream(Resource1.wearevigilent));
        memoryresource.Add(new MemoryStream(Resource1.wefeelpresense));
        memoryresource.Add(new MemoryStream(Resource1.wesenseasoul));
        memoryresource.Add(new MemoryStream(Resource1.yes));
        // Names in the same order as memoryresource, used only for the log line; the two lists
        // must stay aligned.
        List<String> sound =
        [
            "hehehe",
            "channelopen",
            "afirtivesir",
            "sysprepare",
            "enemy",
            "greetingscommand",
            "itisgooddaytodie",
            "reset",
            "securityfeldstablize",
            "successed",
            "sysprepare",
            "systemfunctonal",
            "systemhasarrived",
            "systemonline",
            "systemsuccess",
            "wearevigilent",
            "wefeelpresense",
            "wesenseasoul",
            "yes"
        ];
        // -1 takes the rotating index; any other value is used directly as a position in the
        // 19-entry list.
        if (i == -1)
        {
            soundPlayer3 = CreatePlayer(memoryresource[index], false);
            forminstance.errorlog(index + " " + sound[index]);
        }
        else
        {
            soundPlayer3 = CreatePlayer(memoryresource[i], false);
            forminstance.errorlog(i + " " + sound[i]);

        }
        // The previous soundPlayer3 is not stopped here; the subscribed handler clears isplaying
        // and disposes this player when its playback ends.
        Task.Run(() =>
        {
            isplaying = true;
            soundPlayer3.PlaybackStopped += soundPlayer3_PlaybackStopped;
            soundPlayer3.Play();
        });
        // The rotation advances on every call, even when a fixed i was played.
        index++;
        if (index >= memoryresource.Count)
            index = 0;

    }

    /// <summary>
    /// Clears the busy flag first so a new beep can start even if the player is already gone.
    /// The player that stopped is released; a newer cue may already stand in soundPlayer3.
    /// </summary>
    private void soundPlayer3_PlaybackStopped(object? sender, StoppedEventArgs e)
    {
        isplaying = false;
        if (sender is not WaveOutEvent stopped) return;
            stopped.PlaybackStopped -= soundPlayer3_PlaybackStopped;
            stopped.Stop();
            stopped.Dispose();
            if (soundPlayer3 == stopped) soundPlayer3 = null;
    }

    public void yescm()
    {
        if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
        soundPlayer3 = CreatePlayer(new MemoryStream(Resource1.yes), false);
        Task.Run(() =>
        {
            soundPlayer3.Play();
        });
    }

        public void reset()
        {
            if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
            soundPlayer3 = CreatePlayer(new MemoryStream(Resource1.reset), false);
            Task.Run(() =>
            {
                soundPlayer3.Play();
            });
        }
    public void operationsuccess()
    {
        if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
        soundPlayer3 = CreatePlayer(new MemoryStream(Resource1.successed), false);
        Task.Run(() =>
        {
            soundPlayer3.Play();
        });
    }
    public void secustablized()
    {
        List<MemoryStream> memoryresource = new List<MemoryStream>();
        memoryresource.Add(new MemoryStream(Resource1.channelopen));
        memoryresource.Add(new MemoryStream(Resource1.sysprepare));
        memoryresource.Add(new MemoryStream(Resource1.greetingscommand));
        memoryresource.Add(new MemoryStream(Resource1.itisgooddaytodie));
        memoryresource.Add(new MemoryStream(Resource1.securityfeldstablize));
        memoryresource.Add(new MemoryStream(Resource1.successed));
        memoryresource.Add(new MemoryStream(Resource1.sysprepare));
        memoryresource.Add(new MemoryStream(Resource1.systemfunctonal));
        memoryresource.Add(new MemoryStream(Resource1.systemhasarrived));
        memoryresource.Add(new MemoryStream(Resource1.systemonline));
        memoryresource.Add(new MemoryStream(Resource1.systemsuccess));
        memoryresource.Add(new MemoryStream(Resource1.wearevigilent));
        memoryresource.Add(new MemoryStream(Resource1.wefeelpresense));
        memoryresource.Add(new MemoryStream(Resource1.wesenseasoul));
        memoryresource.Add(new MemoryStream(Resource1.yes));
        List<String> sound =
        [
            "channelopen",
            "sysprepare",
            "greetingscommand",
            "itisgooddaytodie",
            "securityfeldstablize",
            "successed",
            "sysprepare",
            "systemfunctonal",
            "systemhasarrived",
            "systemonline",
            "systemsuccess",
            "wearevigilent",
            "wefeelpresense",
            "wesenseasoul",
            "yes"
        ];
        // Next(0, Count) excludes the upper bound, so the pick is a position from 0 to 14.
        Random r = new Random();
        index = r.Next(0, memoryresource.Count);

        if (soundPlayer3 != null) { soundPlayer3.Stop(); soundPlayer3.Dispose(); }
        soundPlayer3 = CreatePlayer(memoryresource[index], false);
        // Logs the name at the same position, so sound must stay in memoryresource's order.
        forminstance.errorlog(sound[index]);
        Task.Run(() =>
        {
            soundPlayer3.Play();
        });

    }

    /// <summary>
    /// Contains no await, so it completes synchronously. It scans only the soundset folder under
    /// the application's base directory; a missing folder returns false unless a previous load left
    /// wavFiles filled, in which case the old lists stay in use.
    /// </summary>
    public async Task<bool> Folderload()
    {
        using (var folderDialog = new FolderBrowserDialog())
        {
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string soundsetDirectory = Path.Combine(currentDirectory, "soundset");

            if (Directory.Exists(soundsetDirectory))
            {
                // Rebuilt from scratch on each load, starting with slot 0 for the root folder's
                // files.
                wavFiles = new List<List<string>>();
                wavFiles.Add(new List<string>());
                folderIndex = 0;
                // The returned tree is not used here; the call matters for the files it adds to
                // wavFiles.
                TreeNode rootNode = CreateTreeItemForFolder(soundsetDirectory);
            }
            else
            {
                forminstance.errorlog("soundset 폴더가 없습니다.");
                if (wavFiles == null) return false;
            }
            int totalCount = 0;
            if (wavFiles != null)
            {
                foreach (List<string> innerList in wavFiles)
                {
                    totalCount += innerList.Count;
                }
            }
        }
        // Count-1 and the range 0 ~ Count-2 match what Sequential accepts. The label text is
        // appended to, so each load adds another range to it.
        forminstance.UpdateRichTextBox("wavfiles count : " + (wavFiles.Count() - 1));
        forminstance.maxwavfiles.Text += " 0 ~ " + (wavFiles.Count() - 2);
        return true;
    }

    /// <summary>
    /// Adds folderPath's files to wavFiles[folderIndex], then for each subfolder appends a new
    /// list, recurses, and increments folderIndex only after that call returns. For a root with
    /// flat subfolders A and B this yields three lists: root and A files in slot 0, B files in slot
    /// 1, slot 2 empty.
    /// </summary>
    private TreeNode CreateTreeItemForFolder(string folderPath)
    {
        // Create a TreeNode for the folder
        TreeNode folderNode = new TreeNode
        {
            Text = Path.GetFileName(folderPath) // Folder name
        };

        // Store folder information in node's Tag property
        folderNode.Tag = new FolderInfo(folderPath, folderIndex);

        // Add WAV files in the folder as child nodes
        string[] wavFilesInFolder = Directory.GetFiles(folderPath, "*.wav");
        // All .wav paths come before .mp3 paths within one folder, which is the order Sequential
        // plays them in.
        wavFilesInFolder = wavFilesInFolder.Concat(Directory.GetFiles(folderPath, "*.mp3")).ToArray();
        int cnt = 0;
        foreach (string wavFile in wavFilesInFolder)
        {//WAV 리스트 추가
            wavFiles[folderIndex].Add(wavFile);
            cnt++;
        }

        // Recursively add subfolders
        string[] subfolders = Directory.GetDirectories(folderPath);
        foreach (string subfolder in subfolders)
        {
            wavFiles.Add(new List<string>());
            folderNode.Nodes.Add(CreateTreeItemForFolder(subfolder));
            folderIndex++;
        }

        return folderNode;
    }

    /// <summary>
    /// Folder path and slot number kept in each tree node's Tag.
    /// </summary>
    private class FolderInfo
    {
        public string FolderPath { get; set; }
        public int Index { get; set; }

        public FolderInfo(string folderPath, int index)
        {
            FolderPath = folderPath;
            Index = index;
        }
    }


    /// <summary>
    /// wavebool true reads the stream as WAV and false as MP3; a stream not in the chosen format
    /// makes the reader throw. Volume 1 is full scale.
    /// </summary>
    private WaveOutEvent CreatePlayer(MemoryStream memory, bool wavebool)
    {
        WaveStream waveStream;
        if (wavebool == false)
        {
            waveStream = new Mp3FileReader(memory);
        }
        else
        {
            waveStream = new WaveFileReader(memory);
        }
        WaveOutEvent waveOut = new WaveOutEvent();
        waveOut.Init(waveStream);
        waveOut.Volume = 1f;
        return waveOut;
    }
    /// <summary>
    /// Adds one chunk of camera audio to the mix, reading the data as 16-bit mono PCM at 8 kHz.
    /// Nothing is queued unless sound is enabled as a whole and for that camera index.
    /// </summary>
    public void PlayAudio(byte channel, byte[] pcmData, int rtsp_index)
    {
        if (pcmData == null || pcmData.Length == 0) return;

        if (forminstance._whole_sound_bool == true)
        {
            if (forminstance.customStateList[rtsp_index]._soundon == false)
            {
                return;
            }
            // 특정 카메라 인덱스에 BufferedWaveProvider가 없는 경우 생성
            if (!channelBuffers.ContainsKey(rtsp_index))
            {
                // DiscardOnBufferOverflow drops incoming samples once a camera's buffer is full
                // instead of throwing from AddSamples.
                var bufferedWaveProvider = new BufferedWaveProvider(new WaveFormat(8000, 16, 1))
                {
                    DiscardOnBufferOverflow = true
                };
                channelBuffers[rtsp_index] = bufferedWaveProvider;
                // Converts the buffer's 16-bit samples to float so the input matches the mixer's
                // format.
                var sampleProvider = new Pcm16BitToSampleProvider(bufferedWaveProvider);

                // 새로운 BufferedWaveProvider를 믹서에 추가하여 오디오 믹싱
                mixer.AddMixerInput(sampleProvider);
            }

            // PCM 데이터를 해당 채널의 BufferedWaveProvider에 추가
            channelBuffers[rtsp_index].AddSamples(pcmData, 0, pcmData.Length);
        }

        if (mixer == null)
        {
            mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(8000, 1));
            mixer.ReadFully = true;
        }
        if (_waveOut == null)
        {
            _waveOut = new WaveOutEvent();
            _waveOut.Init(mixer);
            _waveOut.Play();
        }
        if (channelBuffers == null)
        {
            channelBuffers = new Dictionary<int, BufferedWaveProvider>();
        }

    }
}
