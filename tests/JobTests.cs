/*
 * Drives the notepad program end to end through a `Notepad` handle: starting and exiting it,
 * tapping, dragging and pressing at screen coordinates, and sending keys. Tests check results in
 * three ways: pixels from `Shot()`, pixels from saved pages via `Page`, and the lines returned by
 * `Info()`. Each test starts its own instance, and the `using` block disposes it afterwards. Calls
 * run in order against one running app, so `Exit()` must come before reading files that are
 * written on exit. After that, `Start()` can relaunch the app on the same `Folder` to check what
 * was kept.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        /// <summary>
        /// Pixel values that `Shot().At`, `Page` and `Box` entries are compared against; `Red` is
        /// 0xF800 written in decimal.
        /// </summary>
        const int White = 0xFFFF, Black = 0, Red = 63488, Grey = 0xC618, Cyan = 0x07FF, Purple = 0x8010, Dialog = 0xBDFF;

        /// <summary>
        /// Reads the page counter as two two-digit numbers joined by a slash, for example "02/03"
        /// for page 2 of 3. Both numbers share a row; `squared_y` moves that row up, so 80 reads at
        /// y 208 instead of 288.
        /// </summary>
        static string Counter(Notepad pad, int squared_y = 0)
        {
            Shot s = pad.Shot();
            return s.Digits(96, 288 - squared_y, 6, 8, 9, 2) + "/" + s.Digits(116, 288 - squared_y, 6, 8, 9, 2);
        }

        [Fact]
        public void StartFillsTheScreenAndASecondStartReturnsAtOnce()
        {
            using (Notepad pad = new Notepad().Start())
            {
                Shot s = pad.Shot();
                Assert.Equal(Grey, s.At(239, 0));
                Assert.Equal(Cyan, s.At(230, 310));
                Assert.Equal(White, s.At(120, 150));
                // `Launch` starts another process while the first is still running: the second
                // must end with code 0 within five seconds, and the first must stay alive.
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
                // Until the intro is accepted, the pixel at (5, 100) is not the white page; after
                // the two taps below it turns white.
                Assert.NotEqual(White, pad.Shot().At(5, 100));
                pad.Tap(130, 207);
                Shot s = pad.Shot();
                Assert.Equal(0xBFF7, s.At(5, 100));
                Assert.Equal(0x001F, s.At(132, 199));
                // The info file must not exist while the intro is still open; it appears only
                // after the OK tap at (115, 234), with 203 lines.
                Assert.False(File.Exists(Path.Combine(pad.Folder, "info.vsd")));
                pad.Tap(115, 234);
                Assert.Equal(203, pad.Info().Length);
                Assert.Equal(new[] { "1", "1", "1" }, pad.Info().Take(3));
                Assert.Equal(White, pad.Shot().At(5, 100));
                Assert.Equal(0, pad.Exit());
                // Restarting with `passIntro: false` shows the white page straight away, so the
                // written info file is what skips the intro.
                pad.Start(passIntro: false);
                Assert.Equal(White, pad.Shot().At(5, 100));
            }
        }

        [Fact]
        public void ExitSavesADrawnPageAndInfoAndEndsWithZero()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Exiting with nothing drawn must leave no page1.dat; only after the drag below
                // does `Exit` save page 1.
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
    
        [Fact]
        public void FreehandStampsTheBrushInTheColourAndAStillFingerLeavesADot()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Each tap pair picks a tool and then a colour in the top bar: the first stroke
                // comes out red, the second neither white nor black. The single tap at (120, 220)
                // leaves a black dot that ends before y 226.
                pad.Tap(17, 20);
                pad.Tap(112, 7);
                pad.Drag(40, 80, 200, 80);
                pad.Tap(17, 8);
                pad.Tap(156, 7);
                pad.Drag(40, 150, 200, 150);
                pad.Tap(86, 7);
                pad.Tap(120, 220);
                pad.Exit();
                Assert.Equal(Red, pad.Page(1, 120, 80));
                Assert.Equal(White, pad.Page(1, 120, 90));
                Assert.NotEqual(White, pad.Page(1, 120, 150));
                Assert.NotEqual(Black, pad.Page(1, 120, 150));
                Assert.Equal(Black, pad.Page(1, 120, 220));
                Assert.Equal(White, pad.Page(1, 120, 226));
            }
        }

        [Fact]
        public void ShapesKeepOnlyTheLastPreview()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Tap(86, 20);
                // Three-point drag: the saved line runs from the first point to the last, and the
                // bend at (80, 100) stays white. This shows each new preview replaces the previous
                // one rather than piling up.
                pad.Drag(40, 60, 120, 140, 200, 60);
                pad.Tap(99, 20);
                pad.Drag(180, 110, 150, 110);
                pad.Tap(112, 20);
                pad.Drag(30, 170, 90, 230);
                pad.Tap(125, 20);
                pad.Drag(110, 250, 220, 250);
                pad.Tap(138, 20);
                pad.Drag(140, 180, 220, 230);
                pad.Exit();
                Assert.Equal(Black, pad.Page(1, 120, 60));
                Assert.Equal(White, pad.Page(1, 120, 64));
                Assert.Equal(White, pad.Page(1, 80, 100));
                Assert.Equal(Black, pad.Page(1, 183, 143));
                Assert.Equal(White, pad.Page(1, 180, 110));
                Assert.Equal(Black, pad.Page(1, 60, 170));
                Assert.Equal(Black, pad.Page(1, 30, 200));
                Assert.Equal(White, pad.Page(1, 60, 200));
                Assert.Equal(Black, pad.Page(1, 165, 254));
                Assert.Equal(White, pad.Page(1, 165, 258));
                Assert.Equal(Black, pad.Page(1, 180, 184));
                Assert.Equal(White, pad.Page(1, 180, 205));
            }
        }

        [Fact]
        public void EraserRestoresTheBackground()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Drag(40, 120, 200, 120);
                // With the tool at (162, 21) selected, a vertical drag across the line turns the
                // crossed pixels back to white, both at x 120 and at x 127. Pixels farther along,
                // such as x 100, stay black.
                pad.Tap(162, 21);
                pad.Drag(120, 100, 120, 140);
                pad.Exit();
                Assert.Equal(White, pad.Page(1, 120, 120));
                Assert.Equal(White, pad.Page(1, 127, 120));
                Assert.Equal(Black, pad.Page(1, 100, 120));
            }
        }

        [Fact]
        public void UndoRestoresThePageBeforeTheLastStroke()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Drag(40, 100, 200, 100);
                pad.Drag(40, 150, 200, 150);
                // (204, 8) is the undo button; it removes only the second stroke and keeps the
                // first.
                pad.Tap(204, 8);
                Shot s = pad.Shot();
                Assert.Equal(Black, s.At(120, 100));
                Assert.Equal(White, s.At(120, 150));
            }
        }

        [Fact]
        public void UndoAfterAPageIsLoadedKeepsThatPage()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Drag(40, 100, 200, 100);
                // Add a page, draw on it, return to page 1, then undo: page 1 must keep its line
                // and must not show page 2's stroke. After a restart, undo still leaves page 1
                // unchanged.
                pad.Tap(220, 300);
                pad.Drag(40, 200, 200, 200);
                pad.Tap(18, 300);
                pad.Tap(204, 8);
                Shot s = pad.Shot();
                Assert.Equal(Black, s.At(120, 100));
                Assert.Equal(White, s.At(120, 200));
                pad.Exit();
                pad.Start();
                pad.Tap(204, 8);
                Assert.Equal(Black, pad.Shot().At(120, 100));
            }
        }

        [Fact]
        public void ColourPanelPicksAColourThatStrokesAndTheSwatchToolUse()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Opens the colour panel, waits 600 ms, then picks the swatch at (40, 83). The
                // swatch at (35, 131) must then show purple.
                pad.Tap(51, 38);
                Thread.Sleep(600);
                pad.Tap(40, 83);
                Assert.Equal(Purple, pad.Shot().At(35, 131));
                pad.Drag(100, 150, 200, 150);
                // Closing the panel uncovers the page again, so (40, 83) reads white. The later
                // tool tap and the tap at (15, 40) bring the same purple back for the second
                // stroke.
                pad.Tap(51, 132);
                Thread.Sleep(600);
                Assert.Equal(White, pad.Shot().At(40, 83));
                pad.Tap(17, 20);
                pad.Tap(15, 40);
                pad.Drag(100, 200, 200, 200);
                pad.Exit();
                Assert.Equal(Purple, pad.Page(1, 150, 150));
                Assert.Equal(Purple, pad.Page(1, 150, 200));
            }
        }

        [Fact]
        public void PagesTurnWithTheButtonsAndTheArrowKeys()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Drag(40, 100, 200, 100);
                // The right bottom button adds and opens page 2 ("02/02") and saves page 1 on the
                // way. Two taps on the left button stop at page 1; the arrow keys turn pages the
                // same way.
                pad.Tap(220, 300);
                Assert.Equal("02/02", Counter(pad));
                Assert.Equal(Black, pad.Page(1, 120, 100));
                Assert.Equal(White, pad.Shot().At(120, 100));
                pad.Drag(40, 150, 200, 150);
                pad.Tap(18, 300);
                pad.Tap(18, 300);
                Assert.Equal("01/02", Counter(pad));
                Assert.Equal(Black, pad.Shot().At(120, 100));
                pad.Key("Right");
                Assert.Equal("02/02", Counter(pad));
                Assert.Equal(Black, pad.Shot().At(120, 150));
                pad.Key("Left");
                Assert.Equal("01/02", Counter(pad));
                pad.Exit();
                string[] info = pad.Info();
                Assert.Equal(new[] { "1", "2" }, info.Take(2));
                Assert.Equal(new[] { "1", "1" }, info.Skip(4).Take(2));
                Assert.Equal(new[] { "1", "2" }, info.Skip(104).Take(2));
            }
        }

        [Fact]
        public void DeleteAsksAndYesDropsThePageWhoseFileIsReused()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Drag(40, 100, 200, 100);
                pad.Tap(220, 300);
                pad.Drag(40, 150, 200, 150);
                pad.Tap(220, 300);
                pad.Drag(40, 200, 200, 200);
                pad.Tap(18, 300);
                // (62, 300) asks before deleting. The tap at (160, 190) closes the dialog and
                // keeps all three pages. The tap at (65, 190) removes page 2: page2.dat goes away,
                // and former page 3, with its line at y 200, becomes page 2.
                pad.Tap(62, 300);
                Assert.Equal(Dialog, pad.Shot().At(5, 100));
                pad.Tap(160, 190);
                Assert.Equal("02/03", Counter(pad));
                Assert.True(File.Exists(Path.Combine(pad.Folder, "page2.dat")));
                pad.Tap(62, 300);
                pad.Tap(65, 190);
                Assert.Equal("02/02", Counter(pad));
                Assert.False(File.Exists(Path.Combine(pad.Folder, "page2.dat")));
                Assert.Equal(Black, pad.Shot().At(120, 200));
                pad.Tap(220, 300);
                Assert.Equal("03/03", Counter(pad));
                pad.Exit();
                Assert.Equal(new[] { "1", "3", "2" }, pad.Info().Skip(104).Take(3));
            }
        }

        [Fact]
        public void LowSpaceShowsTheMemoryWarningAndAddsNoPage()
        {
            // A 3 MB tmpfs mount gives the app a folder that fills up quickly. This needs
            // permission to run mount and umount. The finally block unmounts and deletes the
            // folder even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "vsnotepad-small-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Process.Start("mount", "-t tmpfs -o size=3m tmpfs " + folder).WaitForExit();
            try
            {
                using (Notepad pad = new Notepad(folder: folder).Start())
                {
                    pad.Drag(40, 100, 200, 100);
                    pad.Tap(18, 300);
                    // Adding a page with no room opens a dialog, and its OK tap returns to the
                    // page. The count stays "01/01", no page2.dat is written, and page 1 still
                    // holds its line.
                    pad.Tap(220, 300);
                    Assert.Equal(Dialog, pad.Shot().At(5, 100));
                    pad.Tap(115, 234);
                    Assert.Equal(White, pad.Shot().At(5, 100));
                    Assert.Equal("01/01", Counter(pad));
                    pad.Exit();
                    Assert.Equal(new[] { "1", "1" }, pad.Info().Take(2));
                    Assert.False(File.Exists(Path.Combine(folder, "page2.dat")));
                    Assert.Equal(Black, pad.Page(1, 120, 100));
                }
            }
            finally
            {
                Process.Start("umount", folder).WaitForExit();
                Directory.Delete(folder, true);
            }
        }
    
        /// <summary>
        /// Key offsets from the calculator's corner, indexed by a character's position in
        /// `CalcKeys`. For example, '+' is at index 12, giving offset (70, 116), so with the first
        /// corner it is tapped at (200, 258).
        /// </summary>
        static readonly int[] cx1 = { 7, 7, 28, 49, 7, 28, 49, 7, 28, 49, 28, 49, 70, 91, 70, 91, 70, 91, 70, 91, 6 };
        static readonly int[] cy1 = { 116, 91, 91, 91, 66, 66, 66, 40, 40, 40, 116, 116, 116, 116, 40, 40, 66, 66, 91, 91, 15 };
        /// <summary>
        /// Digits sit at indices 0 to 9, so `key - '0'` below gives a digit's index. A character
        /// not in the string has `IndexOf` -1 and would throw when indexing the arrays.
        /// </summary>
        const string CalcKeys = "0123456789. +=/<*%-~C";

        /// <summary>Taps C and then the keys (~ is the sign key, &lt; the back key) on the
        /// calculator in its first corner, and returns its display.</summary>
        static int[] Display(Notepad pad, string keys)
        {
            // Prefixing "C" clears the calculator before every key sequence, so the results of two
            // calls can be compared. The returned box is 93 pixels wide (x 140 to 232) and 24 rows
            // high, stored row by row.
            foreach (char c in "C" + keys)
                pad.Tap(130 + cx1[CalcKeys.IndexOf(c)], 142 + cy1[CalcKeys.IndexOf(c)]);
            return pad.Shot().Box(140, 147, 232, 170);
        }

        [Fact]
        public void CalculatorChainsKeysLeftToRight()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Tap(164, 300);
                // Keys are evaluated left to right: "12+3*2=" is (12+3)*2 = 30, not 18. "9-4/5="
                // is (9-4)/5 = 1, "200+10%=" shows 220, and the sign key turns 5 into the same
                // display as 0-5.
                Assert.Equal(Display(pad, "30"), Display(pad, "12+3*2="));
                Assert.Equal(Display(pad, "1"), Display(pad, "9-4/5="));
                Assert.Equal(Display(pad, "220"), Display(pad, "200+10%="));
                Assert.Equal(Display(pad, "0-5="), Display(pad, "5~"));
                Assert.Equal(Display(pad, "12"), Display(pad, "123<"));
                // After dividing by zero, (222, 164) is black and (222, 156) is white.
                Display(pad, "7/0=");
                Shot s = pad.Shot();
                Assert.Equal(Black, s.At(222, 164));
                Assert.Equal(White, s.At(222, 156));
                // The entry at (166-147)*93 + (215-140) = 1842 is pixel (215, 166) in the display
                // box. It stays white for nine digits and turns black when a tenth digit is typed.
                Assert.Equal(White, Display(pad, "123456789")[(166 - 147) * 93 + 215 - 140]);
                Assert.Equal(Black, Display(pad, "1234567890")[(166 - 147) * 93 + 215 - 140]);
                Assert.Equal(Display(pad, ".000001"), Display(pad, ".00001/10="));
                int[] one = Display(pad, "1");
                // A drag that starts outside the calculator and ends over it leaves the display
                // unchanged. The drag inside it and the tap at (228, 141) leave (185, 150) white.
                pad.Drag(60, 250, 158, 233);
                Assert.Equal(one, pad.Shot().Box(140, 147, 232, 170));
                pad.Drag(150, 150, 220, 150);
                pad.Tap(228, 141);
                Assert.Equal(White, pad.Shot().At(185, 150));
            }
        }

        [Fact]
        public void CalculatorSignKeepsThePendingOperandAndBackFreesThePoint()
        {
            using (Notepad pad = new Notepad().Start())
            {
                pad.Tap(164, 300);
                // "5-3~=" equals 8, so the sign key flips only the operand being typed and keeps
                // the pending 5 and minus.
                Assert.Equal(Display(pad, "8"), Display(pad, "5-3~="));
                // Back twice after "1.5." must leave "1", so that a new point is accepted and
                // shows "1.". The final "9-5~<=" must still give 9.
                Assert.Equal(Display(pad, "1."), Display(pad, "1.5.<<."));
                Assert.Equal(Display(pad, "9"), Display(pad, "9-5~<="));
            }
        }

        [Fact]
        public void CalculatorButtonMovesItRoundTheCorners()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Each tap on (164, 300) moves the calculator to the next corner in this order.
                // The first position (120, 132) matches the offsets 130 and 142 that `Display`
                // uses.
                foreach (int[] corner in new[] { new[] { 120, 132 }, new[] { 0, 132 }, new[] { 0, 38 }, new[] { 120, 38 } })
                {
                    pad.Tap(164, 300);
                    Assert.Equal(Grey, pad.Shot().At(corner[0] + 100, corner[1] + 5));
                }
            }
        }

        [Fact]
        public void ClockShowsTheHourAndMinute()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Accepts the clock reading taken either before or after the screenshot, so the
                // test still passes when the minute changes in between.
                DateTime before = DateTime.Now;
                Shot s = pad.Shot();
                string shown = s.Digits(191, 23, 5, 7, 6, 2) + ":" + s.Digits(205, 23, 5, 7, 6, 2);
                Assert.Contains(shown, new[] { before.ToString("HH:mm"), DateTime.Now.ToString("HH:mm") });
            }
        }

        /// <summary>How often the battery warning turns on or off in four seconds; -1 if it never shows.</summary>
        static int Blinks(Notepad pad, string battery, int percent)
        {
            // Writes the battery level, waits 5.5 s, and then samples the pixel at (170, 281) for
            // four seconds. It counts each change between red and not red; `last` starts false, so
            // the first red sample counts as a change. For example, red, red, off, red gives 3. If
            // no sample is red it returns -1.
            File.WriteAllText(Path.Combine(battery, "capacity"), percent + "\n");
            Thread.Sleep(5500);
            int changes = 0, shown = 0;
            bool last = false;
            for (DateTime end = DateTime.Now.AddSeconds(4); DateTime.Now < end; )
            {
                bool on = pad.Shot().At(170, 281) == Red;
                changes += on != last ? 1 : 0;
                shown += on ? 1 : 0;
                last = on;
            }
            return shown == 0 ? -1 : changes;
        }

        [Fact]
        public void LowBatteryWarningBlinksFasterAsTheBatteryDrains()
        {
            using (Notepad pad = new Notepad())
            {
                // The fake battery folder is set in `Env` before `Start` so the app reads it. At
                // 50 % the warning never shows; at 25 % and 7 % it changes at least twice. At 3 %
                // it changes more often than at 25 %.
                string battery = Directory.CreateDirectory(Path.Combine(pad.Folder, "power", "BAT0")).FullName;
                File.WriteAllText(Path.Combine(battery, "type"), "Battery\n");
                pad.Env["VSNOTEPAD_POWER_SUPPLY"] = Path.Combine(pad.Folder, "power");
                pad.Start();
                Assert.Equal(-1, Blinks(pad, battery, 50));
                int slow = Blinks(pad, battery, 25);
                Assert.True(slow >= 2, "no blink at 25 %");
                Assert.True(Blinks(pad, battery, 3) > slow, "not faster at 3 %");
                Assert.True(Blinks(pad, battery, 7) >= 2, "no blink at 7 %");
            }
        }

        [Fact]
        public void PressedButtonsAndCalculatorKeysAreHighlighted()
        {
            using (Notepad pad = new Notepad().Start())
            {
                // Holding a press on the bottom button changes its pixel, and releasing restores
                // it. Keys 5 and 0 turn from white while held and back to white on release.
                int plain = pad.Shot().At(164, 300);
                pad.Press(164, 300);
                Assert.NotEqual(plain, pad.Shot().At(164, 300));
                pad.Release();
                Assert.Equal(plain, pad.Shot().At(164, 300));
                foreach (char key in "50")
                {
                    int x = 130 + cx1[key - '0'], y = 142 + cy1[key - '0'];
                    pad.Press(x, y);
                    Assert.NotEqual(White, pad.Shot().At(x, y));
                    pad.Release();
                    Assert.Equal(White, pad.Shot().At(x, y));
                }
            }
        }

        [Fact]
        public void PagesLanguageAndDrawingsOutlastARestart()
        {
            using (Notepad pad = new Notepad().Start(passIntro: false))
            {
                // After the intro is accepted and two pages are drawn, a restart must reopen page
                // 2 ("02/02") with its line. It must also keep page 1's line and leave "1", "2",
                // "1" as the first info lines.
                pad.Tap(130, 207);
                pad.Tap(115, 234);
                pad.Drag(40, 100, 200, 100);
                pad.Tap(220, 300);
                pad.Drag(40, 150, 200, 150);
                pad.Exit();
                pad.Start(passIntro: false);
                Assert.Equal("02/02", Counter(pad));
                Assert.Equal(Black, pad.Shot().At(120, 150));
                pad.Tap(18, 300);
                Assert.Equal(Black, pad.Shot().At(120, 100));
                pad.Exit();
                Assert.Equal(new[] { "1", "2", "1" }, pad.Info().Take(3));
            }
        }

        [Fact]
        public void LandscapeScreenTurnsTouchesAndTheFrame()
        {
            // On a 320 by 240 screen the test uses the same coordinates as in portrait, so touches
            // and the frame are turned to match.
            using (Notepad pad = new Notepad(320, 240).Start())
            {
                Assert.Equal(Cyan, pad.Shot().At(230, 310));
                pad.Tap(220, 300);
                Assert.Equal("02/02", Counter(pad));
            }
        }

        [Fact]
        public void SquareScreenMovesTheBottomBarUp()
        {
            // On a 240 by 240 screen the bottom bar moves up by 80: the add-page button is tapped
            // at y 220, and the counter is read 80 rows higher.
            using (Notepad pad = new Notepad(240, 240).Start())
            {
                Assert.Equal(Cyan, pad.Shot().At(230, 230));
                pad.Tap(220, 220);
                Assert.Equal("02/02", Counter(pad, 80));
            }
        }
    }
}
