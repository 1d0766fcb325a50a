using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace cctv7.codes.Check_Id
{
    /// <summary>
    /// Produces the fingerprint images and letter codes for the running program file; the public
    /// fields hold the results of the most recent call.
    /// </summary>
    class exe_hash_visualization
    {
        public string hashValue;
        public long sizeInBytes;
        public long sizeInBits;
        public string finalHash;

        public Bitmap visualization()
        {

            // 현재 실행 파일 경로
            string filePath = Assembly.GetExecutingAssembly().Location;

            // 파일 해시 계산
            hashValue = GetFileHash(filePath);

            // 파일 크기 계산
            FileInfo fileInfo = new FileInfo(filePath);
            sizeInBytes = fileInfo.Length;
            // Both sizes are long, so multiplying by 8 cannot overflow for any real file length.
            sizeInBits = sizeInBytes * 8;

            Console.WriteLine($"파일 크기 (Bytes): {sizeInBytes}");
            Console.WriteLine($"파일 크기 (Bits): {sizeInBits}");

            // 이미지 생성 및 표시
            using (Bitmap bitmap = new Bitmap(178, 40))
            {
                // graphics 선언
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);

                    // 색상 생성 및 그라데이션 효과
                    Color[] colors = GetColorsFromHash(hashValue, 3);
                    // The gradient runs left to right from the first derived colour to the second;
                    // the third colour is kept for the text.
                    using (LinearGradientBrush brush = new LinearGradientBrush(
                               new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                               colors[0], colors[1], LinearGradientMode.Horizontal))
                    {
                        graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
                    }

                    // 글자 표시
                    using (Font font = new Font("Arial", 5, FontStyle.Bold))
                    using (Brush textBrush = new SolidBrush(colors[2]))
                    {
                        graphics.DrawString(hashValue, font, textBrush, new PointF(2, 12));
                    }

                    // The clone is returned because the using blocks dispose the original bitmap
                    // when the method exits.
                    return (Bitmap)bitmap.Clone();
                }
            }
        }

        // 파일 해시 계산 함수
        static string GetFileHash(string filePath)
        {
            using (FileStream fs = File.OpenRead(filePath))
            {
                using (SHA256 sha256 = SHA256.Create())
                {
                    // ComputeHash reads the stream to its end, so the digest covers the whole
                    // file.
                    byte[] hashBytes = sha256.ComputeHash(fs);
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in hashBytes)
                        sb.Append(b.ToString("X2"));
                    return sb.ToString();
                }
            }
        }

        // 해시에서 색상 추출
        static Color[] GetColorsFromHash(string hash, int count)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                // Each colour takes 6 hex characters, so count must be at most 10 for a
                // 64-character hash. With count 3, only the first 18 characters are used.
                string hexPart = hash.Substring(i * 6, 6);
                int r = Convert.ToInt32(hexPart.Substring(0, 2), 16);
                int g = Convert.ToInt32(hexPart.Substring(2, 2), 16);
                int b = Convert.ToInt32(hexPart.Substring(4, 2), 16);
                // For example, the hex part "1A2B3C" gives the colour (26, 43, 60).
                colors[i] = Color.FromArgb(r, g, b);
            }
            return colors;

        }
        public Bitmap Bitmap_check()
        {
            // EXE 파일 경로
            string filePath = Assembly.GetExecutingAssembly().Location;

            // EXE 파일 데이터 읽기
            byte[] fileBytes = File.ReadAllBytes(filePath);

            // 비트맵 생성
            int width = 178; // 가로 (픽셀 수)
            int height = 40; // 세로 (픽셀 수)
            Bitmap bitmap = new Bitmap(width, height);

            int index = 0; // 바이트 배열 인덱스

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // A pixel is filled only when a full R, G and B triple remains. The image
                    // holds 178×40 = 7120 pixels, which uses the first 21360 bytes. A shorter file
                    // leaves the remaining pixels black.
                    if (index + 2 < fileBytes.Length) // RGB 데이터가 충분히 있으면
                    {
                        // 바이트 값을 RGB로 해석하여 픽셀 색상 설정
                        byte r = fileBytes[index];
                        byte g = fileBytes[index + 1];
                        byte b = fileBytes[index + 2];

                        bitmap.SetPixel(x, y, Color.FromArgb(r, g, b));

                        index += 3; // 다음 픽셀로 이동 (R, G, B)
                    }
                    else
                    {
                        // 데이터 부족 시 기본 색상 설정
                        bitmap.SetPixel(x, y, Color.Black);
                    }
                }
            }
            Bitmap copy = (Bitmap)bitmap.Clone();
            bitmap.Dispose();
            return copy;
        }


        /// <summary>
        /// The argument is a file path. The whole file is read into memory and reduced to a
        /// 7-letter code.
        /// </summary>
        public string lost_in_space_dll(string filePath)
        {
            //방법1
            byte[] fileBytes = File.ReadAllBytes(filePath);
            // 예: 합산 기반 해시 계산
            finalHash = SimpleCharHash(fileBytes,7).ToString();
            return finalHash;
        }
        public Bitmap Bitmap_block_hash_check()
        {
            // EXE 파일 경로
            string filePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // EXE 파일 데이터 읽기
            byte[] fileBytes = File.ReadAllBytes(filePath);


            // 예: 합산 기반 해시 계산
            finalHash = SimpleCharHash(fileBytes,7).ToString();

            // 시각적 표현을 생성할 비트맵의 크기 설정
            int blockSize = 1024; // 데이터 블록 크기 (1KB)
            int width = 178; // 가로 (픽셀 수)
            int height = 40; // 세로 (픽셀 수)
            // Each block becomes a 5×5 cell, so the bitmap is 890×200 and shows at most 7120
            // blocks, which is about the first 7.3 MB of the file.
            int cellSize = 5; // 각 블록의 크기 (픽셀 단위)

            
            hashValue = GetFileHash(filePath);
            // 파일 크기 계산
            FileInfo fileInfo = new FileInfo(filePath);
            sizeInBytes = fileInfo.Length;
            sizeInBits = sizeInBytes * 8;
            Console.WriteLine($"파일 크기 (Bytes): {sizeInBytes}");
            Console.WriteLine($"파일 크기 (Bits): {sizeInBits}");

            // 비트맵 생성
            using (Bitmap bitmap = new Bitmap(width * cellSize, height * cellSize))
            {
                // graphics 선언
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // 배경을 흰색으로 초기화
                    graphics.Clear(Color.White);

                    // 블록 단위로 데이터를 분석하고 시각화
                    int blockCount = 0;

                    // 블록별 해시 값을 저장할 리스트
                    List<string> blockHashes = new List<string>(); // 블록 해시 값을 저장하는 리스트

                    // 블록 단위로 데이터를 분석하고 시각화
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // This stops once the next block would start past the end of the file.
                            if (blockCount * blockSize >= fileBytes.Length)
                                break;

                            // 블록의 시작 위치 계산
                            int startIdx = blockCount * blockSize;
                            // The last block may be short. For example, a 2500-byte file gives
                            // blocks of 1024, 1024 and 452 bytes.
                            int length = Math.Min(blockSize, fileBytes.Length - startIdx);

                            // 블록 데이터 추출
                            byte[] blockData = new byte[length];
                            Array.Copy(fileBytes, startIdx, blockData, 0, length);

                            // 블록 SHA256 해시 계산
                            byte[] hashBytes;
                            using (SHA256 sha256 = SHA256.Create())
                            {
                                hashBytes = sha256.ComputeHash(blockData);
                            }
                            blockHashes.Add(BitConverter.ToString(hashBytes));
                            // The cell colour comes only from the first three bytes of that
                            // block's digest.
                            Color blockColor = Color.FromArgb(hashBytes[0], hashBytes[1], hashBytes[2]);

                            // 해당 블록을 비트맵에 그리기
                            using (Brush blockBrush = new SolidBrush(blockColor))
                                graphics.FillRectangle(blockBrush, x * cellSize, y * cellSize, cellSize, cellSize);

                            blockCount++;
                        }
                    }
                    // 색상 생성
                    Color[] colors = GetColorsFromHash(hashValue, 3);

                    // 글자 표시
                    using (Font font = new Font("Arial", 15, FontStyle.Bold))
                    using (Brush textBrush = new SolidBrush(colors[0]))
                    {
                        // The text is drawn after the cells, so it appears on top of them.
                        graphics.DrawString(finalHash, font, textBrush, new PointF(30, 10));
                    }

                    return (Bitmap)bitmap.Clone();
                }
            }

        }

        // 방법1.단순 바이트 합산
        // 바이트 배열을 합산하여 A~Z 반환합니다.
        static char SimpleCharHash_old(byte[] hashBytes)
        {
            // 1) 모든 바이트를 더함 (0~255 * length)
            int sum = 0;
            foreach (byte b in hashBytes)
                sum += b;

            // 2) 합산 결과를 A~Z 범위(0~25)로 변환
            //    예: sum % 26 → A(65)~Z(90)
            int alphabetIndex = sum % 26;

            // A~Z는 65~90 (ASCII)
            return (char)(65 + alphabetIndex);
        }

        // 16진수 문자열 결합 해시
        static void wrong_Main()
        {
            // 이진 데이터를 16진수 문자열로 변환 (예: 파일 읽기 등으로 얻은 데이터)
            string[] hexCodes = new string[]
            {
                "A1B2C3D4E5F6...",
                "112233445566...",
                "FFEEDDCCBBAA..."
            };

            // 16진수 문자열들을 이어 붙임
            string combined = string.Join("", hexCodes);

            // 연결된 문자열을 SHA-256 해시 함수에 전달
            string hash = ComputeSha256(combined);

            // 계산된 16진수 해시값을 출력
            Console.WriteLine("최종 해시: " + hash);
        }

        static string ComputeSha256(string input)
        {
            // SHA256 해시 객체 생성
            using (SHA256 sha256 = SHA256.Create())
            {
                // UTF-8 인코딩으로 문자열을 바이트 배열로 변환
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);

                // 바이트 배열에 대해 SHA256 해시 계산
                byte[] hashBytes = sha256.ComputeHash(inputBytes);

                // 16진수 값을 저장할 StringBuilder 객체 생성
                StringBuilder sb = new StringBuilder();
                // 바이트 배열의 각 값을 16진수로 변환하여 StringBuilder에 추가
                foreach (byte b in hashBytes)
                    sb.Append(b.ToString("X2"));

                // 최종 해시값(16진수 문자열) 반환
                return sb.ToString();
            }
        }

        #region 논리구조
        // 해시의 기본    문자로 생성

        static void hash_basic_Main()
        {
            // 예제 문자열 혹은 텍스트를 바이트 배열로 인코딩
            string data = "HelloWorld";
            byte[] bytes = Encoding.UTF8.GetBytes(data);

            // 방법1.단순 바이트 합산
            string result1 = SimpleCharHash(bytes,7);
            Console.WriteLine("합산 기반 해시: " + result1);

            // 방법2.SHA256 기반(예시)
            char result2 = Sha256CharHash(data);
            Console.WriteLine("SHA256 기반 해시: " + result2);
        }

        // 방법1.단순 문자 합산
        // 문자열의 문자 값을 합산하여 A~Z 반환합니다.
        static char SimpleCharHash_old(string input)
        {
            int sum = 0;

            // 1) 모든 문자를 더함
            foreach (char b in input)
                sum += b;

            // 2) 합산 결과를 A~Z 범위(0~25)로 변환
            //    예: sum % 26 → A(65)~Z(90)
            int alphabetIndex = sum % 26;

            // A~Z는 65~90 (ASCII)
            return (char)(65 + alphabetIndex);
        }
        // 방법1.단순 바이트 합산
        // 바이트 배열을 hash_cnt 칸으로 나누어 합산하여 A~Z 문자열을 반환합니다.
        public static string SimpleCharHash(byte[] input, int hash_cnt = 7)
        {
            // hash_cnt 만큼의 문자열 생성
            char[] alphabet = new char[hash_cnt];

            int[] hash = new int[hash_cnt];
            // 합산해서 문자열로 만들기
            for (int i = 0; i < input.Length; i++)
            {
                // Bytes are dealt out round-robin: with 7 slots, bytes 0, 7, 14 and so on add to
                // slot 0. Empty input leaves every slot at 0 and gives "AAAAAAA". A hash_cnt of 0
                // throws on the modulo once there is any input.
                hash[i% hash_cnt] += input[i];
            }

            for (int i = 0; i < hash_cnt; i++)
            {
                // Each slot sum maps onto 'A'..'Z'. For example, a sum of 700 gives 700 % 26 = 24,
                // which is 'Y'. A sum that wraps past int.MaxValue becomes negative, and a
                // negative remainder yields a character below 'A'.
                alphabet[i] = (char)(65 + (hash[i] % 26));
            }

            return new string(alphabet);
        }

        // 방법2. SHA-256 기반(원본은 알수가 없음, 단지 조합으로)
        // 문자열을 SHA256 해시하여 A~Z 반환합니다.
        static char Sha256CharHash(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = sha256.ComputeHash(inputBytes);

                // 0~255 범위를 0~25 범위로 맵핑하기 위해 적절히 축소
                int alphabetIndex = hashBytes[0] % 26;
                return (char)(65 + alphabetIndex);
            }
        }
        #endregion
    }
}
