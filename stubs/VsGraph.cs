// Stands in for the native Vs sprite engine, in managed code: a 240x320 frame of 16-bit 5-6-5
// pixels, sprites with an alpha channel, the alldata.vsd archive, page blocks and the display on
// the form. Handles are 1-based slots of the sprite table; handle 1 is the frame itself.
//
// Archive: an int32 entry count, an int32 offset per entry, then the entries. An entry read by
// VsLoadData is a block: uint16 width, uint16 height, width*height uint16 pixels, then (for an
// entry, not for a page block) width*height alpha bytes. An entry read by VsLoadBmp8 is an 8-bit
// BMP file. A page block as VsSaveData writes it is the 4-byte header and 240x320 pixels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace vsnotepad
{
    public static class VsGraph
    {
        class Sprite
        {
            public int W, H;
            public ushort[] Pix;
            public byte[] Alpha;
            public Sprite(int w, int h) { W = w; H = h; Pix = new ushort[w * h]; }
        }

        /// <summary>Drops pointer moves with no button held: a stylus does not hover.</summary>
        class NoHover : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                return m.Msg == 0x200 && (m.WParam.ToInt64() & 0x13) == 0;
            }
        }

        const int W = 240, H = 320, FrameMs = 20;
        static readonly List<Sprite> sprites = new List<Sprite> { new Sprite(W, H) };
        static Sprite Frame { get { return sprites[0]; } }
        static int[] table = new int[0];
        static Graphics screen;
        static Bitmap shown;
        static bool turned;
        static readonly NoHover noHover = new NoHover();
        static DateTime lastFrame = DateTime.MinValue;
        static readonly int[] rgb = new int[W * H];

        static IntPtr Add(Sprite s)
        {
            sprites.Add(s);
            return new IntPtr(sprites.Count);
        }

        static Sprite Get(IntPtr h)
        {
            int i = h.ToInt32() - 1;
            return i >= 0 && i < sprites.Count ? sprites[i] : null;
        }

        // ---- archive and blocks ----

        public static void VsLoadVsd(string file)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                table = new int[r.ReadInt32()];
                for (int n = 0; n < table.Length; n++)
                    table[n] = r.ReadInt32();
            }
        }

        public static int VsGetTabVsd(int n)
        {
            return table[n];
        }

        /// <summary>Reads entry n at offset, or with n = -1 a page block without alpha.</summary>
        public static IntPtr VsLoadData(string file, int offset, int n)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                r.BaseStream.Position = offset;
                Sprite s = new Sprite(r.ReadUInt16(), r.ReadUInt16());
                for (int i = 0; i < s.Pix.Length; i++)
                    s.Pix[i] = r.ReadUInt16();
                if (n >= 0)
                    s.Alpha = r.ReadBytes(s.Pix.Length);
                return Add(s);
            }
        }

        public static IntPtr VsLoadBmp8(string file, int offset)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                r.BaseStream.Position = offset + 10;
                int bits = r.ReadInt32(), infoSize = r.ReadInt32(), w = r.ReadInt32(), h = r.ReadInt32();
                r.BaseStream.Position = offset + 46;
                int colours = r.ReadInt32();
                r.BaseStream.Position = offset + 14 + infoSize;
                ushort[] palette = new ushort[256];
                for (int c = 0; c < (colours == 0 ? 256 : colours); c++)
                {
                    byte[] bgra = r.ReadBytes(4);
                    palette[c] = (ushort)(((bgra[2] >> 3) << 11) | ((bgra[1] >> 2) << 5) | (bgra[0] >> 3));
                }
                Sprite s = new Sprite(w, Math.Abs(h));
                int stride = (w + 3) & ~3;
                for (int y = 0; y < s.H; y++)
                {
                    r.BaseStream.Position = offset + bits + (long)stride * (h > 0 ? s.H - 1 - y : y);
                    byte[] row = r.ReadBytes(w);
                    for (int x = 0; x < w; x++)
                        s.Pix[y * w + x] = palette[row[x]];
                }
                return Add(s);
            }
        }

        /// <summary>A blank page-sized block; size is the page file's size.</summary>
        public static IntPtr VsAllocData(int size)
        {
            return Add(new Sprite(W, H));
        }

        public static void VsFreeData(IntPtr data)
        {
            if (Get(data) != null && data.ToInt32() > 1)
                sprites[data.ToInt32() - 1] = null;
        }

        public static void VsSaveData(string file, IntPtr data, int size)
        {
            Sprite s = Get(data);
            using (MemoryStream m = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(m))
            {
                w.Write((ushort)s.W);
                w.Write((ushort)s.H);
                foreach (ushort p in s.Pix)
                    w.Write(p);
                m.SetLength(size);
                File.WriteAllBytes(file, m.ToArray());
            }
        }

        public static void VsCaptureBuffer(IntPtr data)
        {
            Array.Copy(Frame.Pix, Get(data).Pix, W * H);
        }

        public static void VsRawToBuffer(IntPtr data)
        {
            Array.Copy(Get(data).Pix, Frame.Pix, W * H);
        }

        // ---- drawing ----

        static int Blend(int dst, int src, int a)
        {
            int r = ((src >> 11) * a + (dst >> 11) * (255 - a)) / 255;
            int g = (((src >> 5) & 63) * a + ((dst >> 5) & 63) * (255 - a)) / 255;
            int b = ((src & 31) * a + (dst & 31) * (255 - a)) / 255;
            return (r << 11) | (g << 5) | b;
        }

        /// <summary>Draws s at (x, y): alpha scaled by (255 - t) / 255 unless opaque, in its own
        /// pixels or in colour (when not -1), lightened halfway to white when light.</summary>
        static void Draw(IntPtr data, int x, int y, bool opaque, int t, int colour, bool light)
        {
            Sprite s = Get(data);
            if (s == null)
                return;
            for (int sy = 0; sy < s.H; sy++)
            {
                int fy = y + sy;
                if (fy < 0 || fy >= H)
                    continue;
                for (int sx = 0; sx < s.W; sx++)
                {
                    int fx = x + sx, i = sy * s.W + sx;
                    if (fx < 0 || fx >= W)
                        continue;
                    int a = opaque || s.Alpha == null ? 255 : s.Alpha[i] * (255 - t) / 255;
                    int src = colour == -1 ? s.Pix[i] : colour;
                    if (light)
                        src = Blend(src, 0xFFFF, 128);
                    Frame.Pix[fy * W + fx] = (ushort)Blend(Frame.Pix[fy * W + fx], src, a);
                }
            }
        }

        public static void VsSprite(IntPtr data, int x, int y) { Draw(data, x, y, true, 0, -1, false); }
        public static void VsSpriteAlphaChannel(IntPtr data, int x, int y) { Draw(data, x, y, false, 0, -1, false); }
        public static void VsSpriteAlphaChannelColor(IntPtr data, int x, int y, int colour) { Draw(data, x, y, false, 0, colour, false); }
        public static void VsSpriteAlphaChannelTransparent(IntPtr data, int x, int y, int t) { Draw(data, x, y, false, t, -1, false); }
        public static void VsSpriteAlphaChannelTransparentColor(IntPtr data, int x, int y, int t, int colour) { Draw(data, x, y, false, t, colour, false); }
        public static void VsSpriteAlphaLightning(IntPtr data, int x, int y) { Draw(data, x, y, false, 0, -1, true); }

        public static int VsGetPixelFromSprite(IntPtr data, int x, int y)
        {
            Sprite s = Get(data);
            return x >= 0 && x < s.W && y >= 0 && y < s.H ? s.Pix[y * s.W + x] : 0;
        }

        public static void VsPutPixel(int x, int y, int colour)
        {
            if (x >= 0 && x < W && y >= 0 && y < H)
                Frame.Pix[y * W + x] = (ushort)colour;
        }

        public static int VsGetPixel(int x, int y)
        {
            return VsGetPixelFromSprite(new IntPtr(1), x, y);
        }

        // ---- display ----

        /// <summary>Gives the form the whole screen, shows and focuses it.</summary>
        public static void VsOpenDisplay(Form form, int mode, int rate)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            turned = area.Width > 240 && area.Height <= 240;
            form.WindowState = FormWindowState.Normal;
            form.Bounds = Screen.PrimaryScreen.Bounds;
            form.Show();
            form.Activate();
            form.Focus();
            Application.AddMessageFilter(noHover);
            shown = turned ? new Bitmap(H, W, PixelFormat.Format32bppRgb) : new Bitmap(W, H, PixelFormat.Format32bppRgb);
            screen = form.CreateGraphics();
        }

        public static IntPtr GetBuffer()
        {
            return new IntPtr(1);
        }

        public static void VsBeginBufferToScreen()
        {
        }

        /// <summary>Shows the frame, turned a quarter turn on a landscape screen so that screen
        /// point (ex, ey) shows frame point (240 - ey, ex), and paces frames to FrameMs.</summary>
        public static void VsBufferToScreen()
        {
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    int p = Frame.Pix[y * W + x];
                    int c = ((p >> 11) << 19) | (((p >> 5) & 63) << 10) | ((p & 31) << 3);
                    if (!turned)
                        rgb[y * W + x] = c;
                    else if (x > 0)
                        rgb[(W - x) * H + y] = c;
                }
            BitmapData bits = shown.LockBits(new Rectangle(Point.Empty, shown.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            for (int row = 0; row < shown.Height; row++)
                Marshal.Copy(rgb, row * shown.Width, bits.Scan0 + row * bits.Stride, shown.Width);
            shown.UnlockBits(bits);
            screen.DrawImageUnscaled(shown, 0, 0);
            int wait = FrameMs - (int)(DateTime.Now - lastFrame).TotalMilliseconds;
            if (wait > 0)
                Thread.Sleep(wait);
            lastFrame = DateTime.Now;
        }

        public static void VsCloseDisplay()
        {
            Application.RemoveMessageFilter(noHover);
            if (screen != null)
                screen.Dispose();
        }
    }
}
