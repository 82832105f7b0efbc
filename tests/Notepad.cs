// Runs the built notepad as a user does: from a fresh folder of its own, on an Xvfb screen of its
// own, driven with taps and keys through xdotool, and read through xwd screenshots and the files
// it leaves. Coordinates are those of the 240x320 portrait frame; on a landscape screen they are
// turned the way the program turns touches.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Notepad : IDisposable
    {
        public readonly string Folder;
        public readonly Dictionary<string, string> Env = new Dictionary<string, string>();
        readonly string display;
        readonly bool turned;
        readonly Process xvfb;
        public Process App;

        public Notepad(int width = 240, int height = 320, string folder = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "vsnotepad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "vsnotepad.exe", "alldata.vsd" })
                File.Copy(Path.Combine(bin, f), Path.Combine(Folder, f), true);
            turned = width > 240 && height <= 240;
            xvfb = Run("Xvfb", "-displayfd 1 -screen 0 " + width + "x" + height + "x24 -br -nolisten tcp");
            display = ":" + xvfb.StandardOutput.ReadLine();
        }

        Process Run(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Folder };
            info.EnvironmentVariables["DISPLAY"] = display;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            foreach (KeyValuePair<string, string> e in Env)
                info.EnvironmentVariables[e.Key] = e.Value;
            return Process.Start(info);
        }

        public Process Launch()
        {
            return Run("mono", "vsnotepad.exe");
        }

        void Do(string args)
        {
            using (Process p = Run("xdotool", args))
                p.WaitForExit();
        }

        /// <summary>Starts the program and waits for its first frame; on a first run it taps
        /// the intro's OK unless told to stay there.</summary>
        public Notepad Start(bool passIntro = true)
        {
            bool intro = !File.Exists(Path.Combine(Folder, "info.vsd"));
            App = Launch();
            for (int i = 0; i < 200 && Shot().At(1, 1) == 0; i++)
                Thread.Sleep(50);
            Thread.Sleep(500);
            if (intro && passIntro)
                Tap(115, 234);
            return this;
        }

        string Screen(int x, int y)
        {
            return turned ? y + " " + (240 - x) : x + " " + y;
        }

        public void Press(int x, int y)
        {
            Do("mousemove " + Screen(x, y) + " mousedown 1 sleep 0.2");
        }

        public void Release()
        {
            Do("mouseup 1 sleep 0.3");
        }

        public void Tap(int x, int y)
        {
            Press(x, y);
            Release();
        }

        /// <summary>Presses at the first point, moves through the others in small steps, and
        /// lets go at the last.</summary>
        public void Drag(params int[] xy)
        {
            Do("mousemove " + Screen(xy[0], xy[1]) + " mousedown 1 sleep 0.15");
            for (int i = 2; i < xy.Length; i += 2)
                for (int s = 1; s <= 8; s++)
                    Do("mousemove " + Screen(xy[i - 2] + (xy[i] - xy[i - 2]) * s / 8, xy[i - 1] + (xy[i + 1] - xy[i - 1]) * s / 8) + " sleep 0.04");
            Release();
        }

        public void Key(string name)
        {
            Do("keydown " + name + " sleep 0.2 keyup " + name + " sleep 0.3");
        }

        /// <summary>Taps exit and returns the exit code.</summary>
        public int Exit()
        {
            Tap(110, 305);
            Assert.True(App.WaitForExit(15000), "the program did not end");
            return App.ExitCode;
        }

        public Shot Shot()
        {
            using (Process p = Run("xwd", "-root -silent"))
            {
                MemoryStream m = new MemoryStream();
                p.StandardOutput.BaseStream.CopyTo(m);
                p.WaitForExit();
                return new Shot(m.ToArray(), turned);
            }
        }

        public string[] Info()
        {
            return File.ReadAllLines(Path.Combine(Folder, "info.vsd"));
        }

        /// <summary>A 5-6-5 pixel of the saved pageN.dat.</summary>
        public int Page(int n, int x, int y)
        {
            byte[] b = File.ReadAllBytes(Path.Combine(Folder, "page" + n + ".dat"));
            Assert.Equal(153604, b.Length);
            return BitConverter.ToUInt16(b, 4 + 2 * (y * 240 + x));
        }

        public void Dispose()
        {
            if (App != null && !App.HasExited)
                App.Kill();
            Process.Start("kill", xvfb.Id.ToString()).WaitForExit();
            xvfb.WaitForExit();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>An xwd screenshot read back as 5-6-5 pixels of the portrait frame.</summary>
    public sealed class Shot
    {
        static readonly string[] Font = {
            "01110100011001110101110011000101110", "00100011000010000100001000010001110", "01110100010000100010001000100011111",
            "11110000010000101110000010000111110", "00010001100101010010111110001000010", "11111100001111000001000011000101110",
            "00110010001000011110100011000101110", "11111000010001000100010000100001000", "01110100011000101110100011000101110",
            "01110100011000101111000010001001100" };
        readonly byte[] b;
        readonly bool turned;
        readonly int offset, stride;

        public Shot(byte[] xwd, bool turned)
        {
            b = xwd;
            this.turned = turned;
            offset = Field(0) + Field(19) * 12;
            stride = Field(12);
        }

        int Field(int i)
        {
            return (b[i * 4] << 24) | (b[i * 4 + 1] << 16) | (b[i * 4 + 2] << 8) | b[i * 4 + 3];
        }

        public int At(int x, int y)
        {
            if (turned)
            {
                int t = x;
                x = y;
                y = 240 - t;
            }
            int p = offset + y * stride + x * 4;
            return ((b[p + 2] >> 3) << 11) | ((b[p + 1] >> 2) << 5) | (b[p] >> 3);
        }

        /// <summary>The pixels of a box, to compare two screens' boxes.</summary>
        public int[] Box(int x1, int y1, int x2, int y2)
        {
            return (from y in Enumerable.Range(y1, y2 - y1 + 1) from x in Enumerable.Range(x1, x2 - x1 + 1) select At(x, y)).ToArray();
        }

        bool Fits(int d, int x, int y, int w, int h)
        {
            return Enumerable.Range(0, w * h).All(k => (Font[d][k / w * 7 / h * 5 + k % w * 5 / w] == '1') == (At(x + k % w, y + k / w) == 0));
        }

        /// <summary>Reads count digits of w x h, step pixels apart, drawn black in the 5x7 font
        /// of the placeholder art; '?' where none fits.</summary>
        public string Digits(int x, int y, int w, int h, int step, int count)
        {
            string s = "";
            for (int i = 0; i < count; i++)
            {
                int d = Enumerable.Range(0, 10).Where(c => Fits(c, x + i * step, y, w, h)).DefaultIfEmpty(-1).First();
                s += d < 0 ? '?' : (char)('0' + d);
            }
            return s;
        }
    }
}
