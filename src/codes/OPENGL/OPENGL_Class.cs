/*
 * Draws text with GDI+ into one fixed 350x40 bitmap, copies its pixels into an OpenGL texture, and
 * holds GLSL sources for YUV-to-RGB display and GPU frame comparison. In Draw_Text,
 * CreateTextTexture must run first because it creates the texture and its storage; update_fps then
 * redraws the same bitmap and overwrites that storage in place. The update_fps upload is queued to
 * the form's UI thread with BeginInvoke, while CreateTextTexture makes its GL calls on whatever
 * thread calls it. Exceptions caught in either method go to Form1.errorlog. Shader and Shader_Diff
 * only keep source strings and the form reference; their InitShader bodies are empty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace cctv7.codes.OPENGL
{
    public class Draw_Text
    {
        /// <summary>
        /// Both methods share this bitmap, so its size fixes the texture size, and text beyond
        /// 350x40 pixels is clipped.
        /// </summary>
        Bitmap _bitmap = new Bitmap(350, 40); // 한 번만 생성
        Form1 forminstance;
        /// <summary>
        /// Starts at 0 and is replaced by the name from glGenTextures on each CreateTextTexture
        /// call; update_fps binds whatever value it holds.
        /// </summary>
        public uint textureId_fps = new uint();
        int currentwidth;
        int currentheight;
        public Draw_Text(Form1 form1)
        {
            forminstance = form1;
        }

        /// <summary>
        /// h and _index are not read here; the texture ends up bound on whatever texture unit is
        /// currently active.
        /// </summary>
        public void CreateTextTexture(string text, Font font, Color color, int h, int _index)
        {
            try
            {
                
                using (var g = Graphics.FromImage(_bitmap))
                {
                    g.Clear(Color.Transparent);
                    g.DrawString(text, font, new SolidBrush(color), 0, 0);
                }
                // Locking as Format32bppArgb gives rows of 350 * 4 = 1400 bytes, a multiple of 4,
                // so the rows match OpenGL's default unpack alignment and need no padding.
                var bmpData = _bitmap.LockBits(
                    new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
                    ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb
                );
                GL.glGenTextures(1, out textureId_fps);
                // 텍스처 바인딩
                GL.glBindTexture(GL.GL_TEXTURE_2D, textureId_fps);

                // 필터 설정
                GL.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_LINEAR);
                // No mipmaps are uploaded, so the minifying filter must stay non-mipmapped; a
                // mipmap filter would leave the texture incomplete.
                GL.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_LINEAR);

                // Format32bppArgb is stored in memory as B, G, R, A bytes on little-endian
                // Windows, which is why the source format is GL_BGRA; the texture keeps RGBA.
                GL.glTexImage2D(GL.GL_TEXTURE_2D, 0, GL.GL_RGBA, _bitmap.Width, _bitmap.Height, 0, GL.GL_BGRA, GL.GL_UNSIGNED_BYTE, bmpData.Scan0);


                // 언락
                _bitmap.UnlockBits(bmpData);

            }
            catch (Exception ex)
            {
                forminstance.errorlog(" tick error : " + ex.ToString());
            }


        }
        /// <summary>
        /// Flipped on every update_fps call, so successive calls alternate colors: false draws
        /// called_color, then true draws yellow, then called_color again.
        /// </summary>
        public bool shiny=false;
        /// <summary>
        /// h is not read; _index picks the texture unit used for the upload.
        /// </summary>
        public void update_fps(string text, Font font, Color called_color, int h, int _index)
        {
            BitmapData bmpData;
            try
            {

                Color color2 = called_color;
                if (shiny)
                {
                    color2 = Color.Yellow;
                }

                shiny = !shiny;
                
                using (var g2 = Graphics.FromImage(_bitmap))
                {
                    g2.Clear(Color.Transparent);
                    using (var brush = new SolidBrush(color2))
                        g2.DrawString(text, font, brush, 0, 0);
                }
                // The lock taken here is released only inside the queued delegate, after
                // glTexSubImage2D has copied the pixels, so Scan0 stays valid until the upload.
                bmpData = _bitmap.LockBits(
                    new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
                    ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb
                );


                // BeginInvoke returns at once, so an exception thrown inside the delegate happens
                // later on the UI thread and is not caught by this try/catch.
                forminstance.BeginInvoke((System.Action)(() =>
                {
                    // -1 skips the ActiveTexture call and binds on whatever texture unit is
                    // currently active; any other index selects texture unit _index.
                    if (_index != -1)
                    {
                        GL.ActiveTexture(GL.GL_TEXTURE0 + _index);
                    }
                    GL.glBindTexture(GL.GL_TEXTURE_2D, textureId_fps);
                    // Only replaces existing texels, so the texture must already have at least
                    // 350x40 storage from CreateTextTexture.
                    GL.glTexSubImage2D(GL.GL_TEXTURE_2D, 0, 0, 0, _bitmap.Width, _bitmap.Height,
                 GL.GL_BGRA, GL.GL_UNSIGNED_BYTE, bmpData.Scan0);
                    _bitmap.UnlockBits(bmpData);
                }));



            }
            catch (Exception ex)
            {
                forminstance.errorlog(" fps_update_texture_error : " + ex.ToString());
            }

        }
        
    }

    /// <summary>
    /// Holds GLSL 1.20 and 3.30 versions of the same YUV-to-RGB shader pair; nothing here compiles
    /// them, so shaderProgram stays 0.
    /// </summary>
    public class Shader
    {
        Form1 forminstance;

        public uint shaderProgram;

        private string vertexSource120 = @"
#version 120
attribute vec2 position;
attribute vec2 texCoord;
varying vec2 TexCoord;

void main()
{
    gl_Position = vec4(position, 0.0, 1.0);
    TexCoord = texCoord;
}
";

        /// <summary>
        /// Reads Y, U and V from the red channel of three textures, centres U and V by subtracting
        /// 0.5, then converts. Example: y=0.5, u=0.5, v=0.75 gives v=0.25, r=0.5+1.402*0.25=0.8505,
        /// g=0.5-0.714136*0.25=0.3215, b=0.5.
        /// </summary>
        private string fragmentSource120 = @"
#version 120
varying vec2 TexCoord;
uniform sampler2D texY;
uniform sampler2D texU;
uniform sampler2D texV;

void main()
{
    float y = texture2D(texY, TexCoord).r;
    float u = texture2D(texU, TexCoord).r - 0.5;
    float v = texture2D(texV, TexCoord).r - 0.5;

    float r = y + 1.402 * v;
    float g = y - 0.344136 * u - 0.714136 * v;
    float b = y + 1.772 * u;

    gl_FragColor = vec4(r, g, b, 1.0);
}
";



        /// <summary>
        /// Fixed attribute locations 0 and 1 let vertex buffers be bound to those indices without
        /// querying the program.
        /// </summary>
        string vertexSource = @"
# version 330 core
        layout(location = 0) in vec2 position;
        layout(location = 1) in vec2 texCoord;

out vec2 TexCoord;

        void main()
        {
            gl_Position = vec4(position, 0.0, 1.0);
            TexCoord = texCoord;
        }";




        string fragmentSource = @"#version 330 core
in vec2 TexCoord;

uniform sampler2D texY;
uniform sampler2D texU;
uniform sampler2D texV;

out vec4 FragColor;

void main()
{
    float y = texture(texY, TexCoord).r;
    float u = texture(texU, TexCoord).r - 0.5;
    float v = texture(texV, TexCoord).r - 0.5;

    float r = y + 1.402 * v;
    float g = y - 0.344136 * u - 0.714136 * v;
    float b = y + 1.772 * u;

    FragColor = vec4(r, g, b, 1.0);
}
";


        public Shader(Form1 form1)
        {
            forminstance=form1;
        }
        public async Task InitShader()
        { 
        }
    }

    /// <summary>
    /// The uint fields are never assigned in this class and keep their default of 0.
    /// </summary>
    public class Shader_Diff
    {
        Form1 forminstance;
        public uint different;
        public uint shader;
        public uint program;
        public uint ssbo;

        /// <summary>
        /// Marks a pixel red only when the RGB difference length is strictly above 0.1, otherwise
        /// writes alpha 0. Example: (0.5,0.5,0.5) against (0.5,0.5,0.6) has length 0.1 and stays
        /// transparent.
        /// </summary>
        string cmparison_program = @"#version 330 core
uniform sampler2D texA;
uniform sampler2D texB;

in vec2 TexCoord;
out vec4 FragColor;

void main()
{
    vec4 colorA = texture(texA, TexCoord);
    vec4 colorB = texture(texB, TexCoord);

    // 차이 계산 (절댓값)
    vec4 diff = abs(colorA - colorB);

    // 차이가 크면 빨강, 작으면 검정
    float threshold = 0.1;
    if (length(diff.rgb) > threshold)
        FragColor = vec4(1.0, 0.0, 0.0, 1.0); // 빨강
    else
        FragColor = vec4(0.0, 0.0, 0.0, 0.0); // 검정
}
";



        // Compute Shader 소스
        string compute_shader = @"#version 430 core

layout (local_size_x = 16, local_size_y = 16) in;

layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;

// SSBO: GPU 메모리에 카운터 저장
layout(std430, binding = 2) buffer CounterBuffer {
    uint redDotCount;
};

uniform float threshold;

void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);
    vec4 colorA = texelFetch(texA, coord, 0);
    vec4 colorB = texelFetch(texB, coord, 0);

    vec3 diff = abs(colorA.rgb - colorB.rgb);

    if (length(diff) > threshold) {
        // GPU 메모리 내 카운터 증가
        atomicAdd(redDotCount, 1);
    }
}
";




        /// <summary>
        /// Each 16x16 work group covers one tile, so 1920x1080 needs 120 x 68 groups (1080/16 =
        /// 67.5 rounded up). atomicAdd only accumulates, so redDotCount must be zeroed before each
        /// dispatch to get a per-frame count.
        /// </summary>
        public string computeShaderSrc = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;
layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;
layout(std430, binding = 2) buffer CounterBuffer { uint redDotCount; };
uniform float threshold;
void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);
    vec4 a = texelFetch(texA, coord, 0);
    vec4 b = texelFetch(texB, coord, 0);
    if (length(abs(a.rgb - b.rgb)) > threshold) {
        atomicAdd(redDotCount, 1);
    }
}";

        /// <summary>
        /// Only differing pixels are written, as half-transparent red; other overlay pixels keep
        /// their old contents, so the overlay must be cleared before each dispatch.
        /// </summary>
        public string compute_diff_and_red_dot_origin = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;

// 입력 텍스처 (읽기 전용)
layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;

// 출력 텍스처 (쓰기 전용, 투명으로 초기화된 상태)
layout(binding = 2, rgba32f) uniform image2D overlayTex;

layout(std430, binding = 3) buffer CounterBuffer { uint redDotCount; };
uniform float threshold;

void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);
    vec4 a = texelFetch(texA, coord, 0);
    vec4 b = texelFetch(texB, coord, 0);

    if (length(abs(a.rgb - b.rgb)) > threshold) {
        atomicAdd(redDotCount, 1);

        // 빨간 점 찍기 (알파 0.5)
        imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 0.5));
    }
    else {
        // 아무 것도 안 쓰면 기본값(투명)이 유지됨
    }
}";

        /// <summary>
        /// Under std430 the three counters sit at byte offsets 0, 4 and 8. Every invocation writes
        /// opaque red to its overlay pixel, and the cutoff is the literal 0.01. maxDiff holds the
        /// difference times 1000, truncated: 0.0234 becomes 23. frameIndex is not written.
        /// </summary>
        public static string compute_diff_and_red_dot = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;
layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;
layout(binding = 2, rgba32f) uniform image2D overlayTex;
layout(std430, binding = 3) buffer CounterBuffer { 
uint redDotCount;
uint maxDiff;
uint frameIndex;
};
uniform float threshold;

void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);

imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 1.0));

    vec4 a = texelFetch(texA, coord, 0);
    vec4 b = texelFetch(texB, coord, 0);

    float diff = length(abs(a.rgb - b.rgb));

    if (diff > 0.01) {
        uint diffInt = uint(diff * 1000.0); 
        atomicMax(maxDiff, diffInt);
        atomicAdd(redDotCount, 1);

    } else {

    }
}";
        public string vertex_shader = @"#version 430 core
layout(location = 0) in vec3 position;
layout(location = 1) in vec2 texCoord;

out vec2 TexCoord;

void main() {
    gl_Position = vec4(position, 1.0);
    TexCoord = texCoord;
}
";
        /// <summary>
        /// Gives each of the four textures equal weight, alpha included, so one fully transparent
        /// input cuts output alpha by a quarter.
        /// </summary>
        public string fragment_shader = @"#version 430 core
in vec2 TexCoord;
out vec4 FragColor;

// CCTV 텍스처 여러 개 선언
uniform sampler2D texCCTV0;
uniform sampler2D texCCTV1;
uniform sampler2D texCCTV2;
uniform sampler2D texCCTV3;

void main() {
    // 각 텍스처에서 샘플링
    vec4 c0 = texture(texCCTV0, TexCoord);
    vec4 c1 = texture(texCCTV1, TexCoord);
    vec4 c2 = texture(texCCTV2, TexCoord);
    vec4 c3 = texture(texCCTV3, TexCoord);

    // 간단한 합성 예시: 평균값
    FragColor = (c0 + c1 + c2 + c3) / 4.0;

    // 또는 특정 CCTV만 선택해서 출력할 수도 있음
    // FragColor = c0;
}
";

        public Shader_Diff(Form1 form1)
        {
            forminstance = form1;
        }
        public async Task InitShader()
        {
        }
    }
}
