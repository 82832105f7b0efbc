using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        const int White = 0xFFFF, Black = 0, Red = 63488, Grey = 0xC618, Cyan = 0x07FF;

        [Fact]
        public void StartFillsTheScreenAndASecondStartReturnsAtOnce()
        {
            using (Notepad pad = new Notepad().Start())
            {
                Shot s = pad.Shot();
                Assert.Equal(Grey, s.At(239, 0));
                Assert.Equal(Cyan, s.At(230, 310));
                Assert.Equal(White, s.At(120, 150));
                using (Process second = pad.Launch())
                {
                    Assert.True(second.WaitForExit(5000), "a second start kept running");
                    Assert.Equal(0, second.ExitCode);
                }
                Assert.False(pad.App.HasExited);
            }
        }

        [Fact]
        public void FirstRunShowsTheIntroAndOkWritesTheLanguage()
        {
            using (Notepad pad = new Notepad().Start(passIntro: false))
            {
                Assert.NotEqual(White, pad.Shot().At(5, 100));
                pad.Tap(130, 207);
                Shot s = pad.Shot();
                Assert.Equal(0xBFF7, s.At(5, 100));
                Assert.Equal(0x001F, s.At(132, 199));
                Assert.False(File.Exists(Path.Combine(pad.Folder, "info.vsd")));
                pad.Tap(115, 234);
                Assert.Equal(203, pad.Info().Length);
                Assert.Equal(new[] { "1", "1", "1" }, pad.Info().Take(3));
                Assert.Equal(White, pad.Shot().At(5, 100));
                Assert.Equal(0, pad.Exit());
                pad.Start(passIntro: false);
                Assert.Equal(White, pad.Shot().At(5, 100));
            }
        }

        [Fact]
        public void ExitSavesADrawnPageAndInfoAndEndsWithZero()
        {
            using (Notepad pad = new Notepad().Start())
            {
                Assert.Equal(0, pad.Exit());
                Assert.False(File.Exists(Path.Combine(pad.Folder, "page1.dat")));
                pad.Start();
                pad.Drag(60, 100, 180, 100);
                Assert.Equal(0, pad.Exit());
                Assert.Equal(Black, pad.Page(1, 120, 100));
                Assert.Equal(White, pad.Page(1, 120, 120));
                Assert.Equal(new[] { "1", "1", "0" }, pad.Info().Take(3));
            }
        }
    }
}
