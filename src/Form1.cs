/*
 * Runs a single-instance, full-screen drawing pad for a 240 by 320 touch screen, with numbered
 * pages kept as files and a four-function calculator drawn over the page. Main starts the form,
 * and Form1_Load opens the VsGraph display and calls notepad. notepad loads images from
 * alldata.vsd, reads or creates info.vsd, then runs its own frame loop until exit is tapped. The
 * mouse handlers only record the touch in fields; each frame of notepad and of the three dialog
 * loops reads them, hit-tests fixed rectangles, acts on release, then draws through Show_Layers
 * and ShowFrame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;
using Microsoft.WindowsCE.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Globalization;

 

namespace vsnotepad
{
    /// <summary>
    /// All state lives in fields shared by the frame loop, the dialog loops, the timers and the
    /// input handlers. These all run on the form's thread. Handlers and timer ticks are delivered
    /// while a loop is inside Application.DoEvents, so a field read twice within one frame's hit
    /// tests keeps its value unless a method in between changes it.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {		
        // X, Y, Timer
        // mx, my         = X and Y coordinate of mouse.
        //
        int enoughSpace = 0;
        /// <summary>
        /// Program folder with a trailing backslash, set in Form1_Load. Every data, page and info
        /// file name is appended to it, so it must be set before notepad runs.
        /// </summary>
        string chm = "";
        int mousedraw = 0;
        /// <summary>
        /// Filled by Check_Power on each timer1 tick; only BatteryLifePercent is read from it.
        /// </summary>
        PowerStatus.SYSTEM_POWER_STATUS_EX status = new PowerStatus.SYSTEM_POWER_STATUS_EX();
        //====================================================
        StreamWriter sw;
        //
        int mem_mx = 0;
        /// <summary>
        /// Together with mem_mx, the touch point last seen over the colour pickup area, stored when
        /// a colour is picked.
        /// </summary>
        int mem_my = 0;
        /// <summary>
        /// Compared with a fixed string in showdialogue_intro and in the next-page code. When it
        /// matches, the intro loads a different pair of dialog images and the pad is held to three
        /// pages instead of 99.
        /// </summary>
        string varxx = "";
        int ColorJump = 0;
        /// <summary>
        /// Filled by GlobalMemoryStatus in Debug_Memory, which copies its total and available
        /// physical memory into memory2 and memory3.
        /// </summary>
        MemoryStatus.MEMORYSTATUS memStatus = new MemoryStatus.MEMORYSTATUS();
        /// <summary>
        /// Vertical offset subtracted from every y position of the colour panel, its tab and its
        /// swatch. It starts at 94 with the panel slid up out of the way, and 0 shows the panel
        /// fully.
        /// </summary>
        int ColorScroll = 94;
        /// <summary>
        /// Slide state of the colour panel: 0 at rest, 1 moves ColorScroll up by 4 each frame until
        /// 94, 2 moves it down by 5 each frame until 0.
        /// </summary>
        int ColorScrollMove = 0;
        /// <summary>
        /// Scratch rectangle reused by every hit test in the frame loop: x1, y1 top-left and x2, y2
        /// bottom-right, both edges inclusive. x3, y3 hold the calculator's top-left corner.
        /// </summary>
        Int32 x1 = 0, x2 = 0, y1 = 0, y2 = 0, x3 = 0, y3 = 0;
        /// <summary>
        /// Latest touch point in the 240 by 320 portrait layout, written by the mouse handlers. Hit
        /// tests may set it to -1 for a moment and restore it from mxz, myz. Once the stylus is up,
        /// each frame end sets it to 0, 0.
        /// </summary>
        Int32 mx = 0, my = 0;
        /// <summary>
        /// Touch point of the previous painted frame. Freehand strokes draw from mx, my back to it,
        /// and it is reset to the touch point on the first frame of each press.
        /// </summary>
        Int32 mx2 = 0, my2 = 0;
        /// <summary>
        /// Saved copy of mx, my while a hit test masks them with -1, put back after each test.
        /// </summary>
        Int32 mxz = 0, myz = 0;
        /// <summary>
        /// Anchor of a shape being dragged, taken on the first frame of a press (mousestop 1).
        /// Lines, rectangles and circles are drawn from it to the stylus.
        /// </summary>
        Int32 smx = 0, smy = 0;
        //
        // Timers and input panel
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Timer timer3;
        /// <summary>
        /// Disabled in notepad, so the soft input panel is not shown while drawing.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        //
        // Declaration image Active bitmap capture en memoire
        IntPtr vbuf = IntPtr.Zero;
        //
        //
        //
        // Declaration sprite
        //
        IntPtr[] Data = new IntPtr[80];
        /// <summary>
        /// Digit images 0 to 9 are kept at their own index and another image at 10, loaded in
        /// notepad. Show_Numbers, Show_Numbers2 and Show_Screen index it directly with a digit
        /// value, so the order must match.
        /// </summary>
        IntPtr[] Fonts = new IntPtr[80];
        //
        // Declaration sprite
        //
        //
        IntPtr[] Brush = new IntPtr[80];
        //
        // Int
        int Pickup_color = 0;
        /// <summary>
        /// Colour value given to the tinted sprite calls. Show_Layers sets it each frame from
        /// CurrentColor, so painting uses the value set in the previous frame.
        /// </summary>
        int Current_color = 0;
        /// <summary>
        /// Tool index. Values below 10 are freehand brushes, 10 and 13 straight lines, 11 a circle,
        /// 12 and 14 rectangles and 15 the eraser. It indexes brushl, brushd and Brush, so it must
        /// stay below their length of 18.
        /// </summary>
        int CurrentBrush = 1;
        /// <summary>
        /// Palette choice 0 to 6. With 0, line stamps sprites without tint; 1 to 5 pick fixed
        /// colours; 6 uses Pickup_color.
        /// </summary>
        int CurrentColor = 0;
        /// <summary>
        /// The calculator is drawn and tested only when this is 1. It starts at 3, which like 0
        /// keeps it hidden until the calculator button is tapped.
        /// </summary>
        int show_calculator = 3;
        /// <summary>
        /// Corner index 0 to 3 for the calculator's place. Opening moves it forward one place and
        /// closing moves it back one, so the calculator reopens where it last stood.
        /// </summary>
        int show_calculator_pos = 0;
        /// <summary>
        /// Screen pixel under the touch point, read at the end of every frame after the layers are
        /// drawn. The pickup area copies it into Pickup_color.
        /// </summary>
        int Always_pickup_color = 0;
        //
        int CalculatorResultScreen = 0;
        /// <summary>
        /// Double result of the last calculator operation, written back to CalculatorString with
        /// CalcFormat.
        /// </summary>
        double CalculatorResult = 0;
        int CalculatorNumb = 0;
       
        /// <summary>
        /// Fixed en-US number format, so the calculator parses and prints a point as decimal
        /// separator whatever the device culture is.
        /// </summary>
        NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
        // Results are printed with 15 significant digits but never in exponent notation, which
        // Show_Numbers_Calc could not draw.
        const string CalcFormat = "0.##############################";
        int CalculatorPos = 0;
        /// <summary>
        /// Calculator key under the stylus this frame (0 to 20), -1 for none, or -2 after a release
        /// outside the calculator, which masks every key for that frame. Show_Layers highlights the
        /// key whose index matches.
        /// </summary>
        int CalculatorTouch = -1;
        /// <summary>
        /// 1 when the entry already holds a point. Digits entered after a result also clear it.
        /// </summary>
        int CalcFlagPoint = 0;
        /// <summary>
        /// Pending operation: 0 none, 1 add, 2 subtract, 3 divide, 4 multiply. Calculator_Result
        /// clears it after applying it.
        /// </summary>
        int CalcFlag = 0;
        /// <summary>
        /// 1 when the display shows a finished value or operand, so the next digit or point starts
        /// a fresh entry instead of appending.
        /// </summary>
        int CalcFlagN = 0;
        int CalcFlagNegative = 0;
        /// <summary>
        /// Number being typed or shown, as an en-US string. The text "......." marks a division by
        /// zero, and every key first turns it back into a usable value.
        /// </summary>
        string CalculatorString = "0";
        /// <summary>
        /// First operand, copied from the display when an operation key is tapped.
        /// </summary>
        string CalculatorOperand = "0";
        string CalculatorString3 = "0";
        /// <summary>
        /// The display text cut to at most ten characters, built by Calculator_CheckPointString and
        /// drawn by Show_Numbers_Calc.
        /// </summary>
        string CalculatorStringScreen = "0";
        int tx = 0, ty = 0;
        int[] CalcPos = new int[19];
        /// <summary>
        /// Position of the shown page, counted from 1. It indexes xnpage to find the page's file
        /// and is stored in info.vsd.
        /// </summary>
        int CurrentPage = 1;
        /// <summary>
        /// Number of pages, at most 99, or 3 when varxx matches the fixed string. Stored in
        /// info.vsd.
        /// </summary>
        int TotalPage = 1;
        /// <summary>
        /// Shared index. Calculator_CheckPoint, Calculator_CheckNegative and Show_Numbers_Calc all
        /// loop with it, so none of them may be called from within another's loop.
        /// </summary>
        int i = 0;
        /// <summary>
        /// Shared loop counter. line, SaveDataInfo, the toolbar loop, the calculator key loop and
        /// notepad's start and exit code all use it; the toolbar loop ends early by setting it to
        /// 20. A method using it must not be called inside another loop over it.
        /// </summary>
        int t = 0;
        /// <summary>
        /// Frames the stylus has been held down outside the restore button. A value of 1 marks the
        /// first frame of a press, when shape tools take their anchor and snapshot.
        /// </summary>
        int mousestop = 0;
        /// <summary>
        /// Answer of showdialogue_delete: true for yes, false for no.
        /// </summary>
        bool DeleteConfirmed = false;
        //
        // Bool
        protected bool CalcTouchOver = false;
        //
        // Long
        //
        long num1 = 0, num2 = 0, num3 = 0;
        /// <summary>
        /// memory1 to memory3 hold free disk bytes, total physical memory and available physical
        /// memory, filled by Debug_Memory.
        /// </summary>
        long memory1 = 0;
        long memory2 = 0;
        long memory3 = 0;
        /// <summary>
        /// The nine decimal digits that Show_Numbers2 splits a number into, from the
        /// hundred-millions down.
        /// </summary>
        long Score_l1 = 0, Score_l2 = 0, Score_l3 = 0;
        long Score_l4 = 0, Score_l5 = 0, Score_l6 = 0;
        long Score_l7 = 0, Score_l8 = 0, Score_l9 = 0;
        /// <summary>
        /// Digit being drawn, shared by all the number-drawing methods.
        /// </summary>
        long number;
        //
        // Different threading part
        protected bool m_done = false;
        /// <summary>
        /// True from a press until its release.
        /// </summary>
        protected bool mouseb = false;
        /// <summary>
        /// Set by moves and cleared by press and release, and by the frame loop when the stylus is
        /// up. Buttons act only while it is false.
        /// </summary>
        protected bool mousemove = false;
        /// <summary>
        /// True after a release until the next press. Buttons and calculator keys act on a frame
        /// where it is true, that is, on release.
        /// </summary>
        protected bool mouseoff = false;
        /// <summary>
        /// True from a press until the end of the next frame, where the frame loop clears it after
        /// copying the point into mx2, my2.
        /// </summary>
        protected bool mousedown = false;
        /// <summary>
        /// exitover and the flags below are true while the stylus is over the matching button.
        /// Show_Layers draws that button highlighted, and the brush code does not paint while the
        /// exit, next, previous, delete, tool or colour-panel flag is set.
        /// </summary>
        protected bool exitover = false;
        protected bool menuover = false;
        protected bool nextover = false;
        protected bool prevover = false;
        protected bool dropover = false;
        protected bool calcover = false;
        protected bool toolover = false;
        //

        int Power_Low = 0;
        /// <summary>
        /// Frame counter for the battery warning's blink, advanced in Show_Layers.
        /// </summary>
        int Power_Blink = 0;
        /// <summary>
        /// Set by Check_Power while the battery is below 30, 20, 10 and 5 percent. Each set flag
        /// adds one to Power_Blink per frame, so lower charge blinks faster.
        /// </summary>
        int Power_Low_30 = 0;
        int Power_Low_20 = 0;
        int Power_Low_10 = 0;
        int Power_Low_5 = 0;

        IntPtr[] Stylet = new IntPtr[5];
        //
        int i_exit = 0;
        /// <summary>
        /// Virtual stylus counter: 0 while up, set to 2 on the first frame of a press.
        /// Affichage_Stylet then raises it by one per frame up to 12, then sets it to 1, where it
        /// stays until release.
        /// </summary>
        int i_stylet = 0;
        int stylet_x = 0, stylet_y = 0;
        /// <summary>
        /// Frames the stylus has rested on one point during a freehand or eraser stroke. A dot is
        /// stamped only while it is below 2; it is reset when the point moves or the stylus lifts.
        /// </summary>
        int onetime = 0;
        /// <summary>
        /// Counts frames of a release over the next button; only the first one acts, so one tap
        /// turns one page. It is reset when the button is no longer hovered, as are pageprevonetime
        /// and delpageonetime for their buttons.
        /// </summary>
        int pagenextonetime = 0;
        int pageprevonetime = 0;
        int delpageonetime = 0;
        //
        int[] brushl = { 0, 2, 3, 4, 5, 6, 5, 6, 8, 16, 2, 2, 2, 3, 3, 2, 2, 2 };
        /// <summary>
        /// brushd is the spacing in pixels between stamps along a line for each tool, and brushl,
        /// just above, is the offset subtracted from both coordinates before a stamp. Example: tool
        /// 8 stamps every 12 pixels and draws its sprite 8 pixels up and left of the point.
        /// </summary>
        int[] brushd = { 0, 1, 1, 1, 1, 1, 1, 1, 12, 16, 1, 1, 1, 5, 5, 1, 1, 1 };
        /// <summary>
        /// Toolbar button rectangles: tx1, ty1 give the top-left and tx2, ty2 the bottom-right
        /// corner. Buttons 0 to 5 are colours, 6 to 17 tools and 18 the restore button. For 19 the
        /// frame loop builds the rectangle from entry 3 instead.
        /// </summary>
        int[] tx1 = { 8, 29, 50, 8, 29, 50, 81, 94, 107, 120, 133, 148, 81, 94, 107, 120, 133, 146, 188, 20, 0, 0 };
        int[] ty1 = { 3, 3, 3, 15, 15, 15, 2, 2, 2, 2, 2, 2, 15, 15, 15, 15, 15, 15, 4, 0, 0, 0 };
        int[] tx2 = { 27, 48, 69, 27, 48, 69, 92, 105, 118, 131, 146, 165, 92, 105, 118, 131, 144, 179, 220, 220, 1, 1 };
        int[] ty2 = { 13, 13, 13, 25, 25, 25, 13, 13, 13, 13, 13, 13, 26, 26, 26, 26, 26, 27, 13, 30, 1, 1 };
        /// <summary>
        /// Top-left offsets of the 21 calculator keys from the calculator's corner; each key's hit
        /// area reaches 20 pixels further. Keys 0 to 9 are digits, 10 point, 12 add, 13 equals, 14
        /// divide, 15 backspace, 16 multiply, 17 percent, 18 subtract, 19 sign and 20 clear. Key 11
        /// has no action.
        /// </summary>
        int[] cx1 = { 7, 7, 28, 49, 7, 28, 49, 7, 28, 49, 28, 49, 70, 91, 70, 91, 70, 91, 70, 91, 6 };
        int[] cy1 = { 116, 91, 91, 91, 66, 66, 66, 40, 40, 40, 116, 116, 116, 116, 40, 40, 66, 66, 91, 91, 15 };
        /// <summary>
        /// Indexed by file number 1 to 99: 1 when that pageN.dat number is taken by some page.
        /// </summary>
        int[] xpage = new int[199];
        /// <summary>
        /// Indexed by page position: the file number holding that page. Both arrays hold 199
        /// entries, so deletepage can read entry 100.
        /// </summary>
        int[] xnpage = new int[199];

        /// <summary>
        /// 0 or 1, chosen in the intro dialog and stored in info.vsd. It picks which image of each
        /// dialog pair is drawn.
        /// </summary>
        int SoftLanguage = 0;

        int squared_x = 0;
        /// <summary>
        /// 80 when the screen is at most 240 by 240, else 0. The bottom buttons and the lower
        /// calculator places are raised by this many pixels.
        /// </summary>
        int squared_y = 0;

        /// <summary>
        /// Frames counted in the last second, copied from fps_c by timer3.
        /// </summary>
        int fps = 0;
        int fps_c = 0;
        int overCalculator = 0;
        /// <summary>
        /// When 1, Show_Screen draws fps as three digits at the left edge.
        /// </summary>
        int showfps = 0;
        /// <summary>
        /// The name of the current page's file. SetPageFile sets it before every save, load or
        /// delete.
        /// </summary>
        string npage = "page1.dat";
        /// <summary>
        /// 1 once the stylus paints on the page. PageLoad clears it, and SavePage writes only when
        /// it is 1.
        /// </summary>
        int SaveChange = 0;
        int soft_Loaded = 0;

       

        //
        // It constructs form
        public Form1()
        {
            //
            //
            // Perform required designer construct.
            //
            InitializeComponent();
        }

        //
        //
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }


        /// <summary>
        /// timer1 reads the battery every 5 seconds and timer2 ticks each second; notepad starts
        /// both. timer3 runs from the start and turns the frame counter into fps once a second. The
        /// form is set to 240 by 320 and maximised.
        /// </summary>
        private void InitializeComponent()
        {
           
            //
            this.timer1 = new System.Windows.Forms.Timer();
            this.timer2 = new System.Windows.Forms.Timer();
            this.timer3 = new System.Windows.Forms.Timer();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
         
            //
            //
            // Timer1
            //
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            //
            // Timer2
            //
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            //
            //
            // Timer3
            //
            this.timer3.Enabled = true;
            this.timer3.Interval = 1000;
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            //
            //
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Location = new System.Drawing.Point(0, 0);
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Form1_Load);
            //
        }



        //
        // Main Programm.
        //
        private static void Main()
        {
            bool createdNew = false;
            // The named mutex allows one running copy. createdNew comes back false when another
            // copy already holds the name, and this copy then returns before making a form.
            MutexEx m = new MutexEx(true, "MON_APPLIVS", ref createdNew);
            if (!createdNew)
            {
                // Prevent duplicatin!
                return;
            }
            Application.Run(new Form1());
        }
        //
        // Mouse part on Windows cause Windows CE=vsmouse.dll have a problems
        //
        //
        //
        // Mouse move
        protected override void OnMouseMove(MouseEventArgs e)
        {
            //
            mx = e.X;
            my = e.Y;
            // Only state is recorded here; the frame loop reads these fields when it next runs.
            mouseb = true;
            mousemove = true;
            mouseoff = false;
            // On a landscape screen (wider than 240 and at most 240 high), the touch is turned into
            // the 240 by 320 portrait layout used everywhere. A touch at (300, 50) becomes mx 190,
            // my 300.
            if (Screen.PrimaryScreen.WorkingArea.Width > 240)
            {
                // The same turn as in OnMouseMove is applied on press and release, so all three
                // handlers report points in one layout.
                if (Screen.PrimaryScreen.WorkingArea.Height <= 240)
                {
                    my = e.X;
                    mx = 240 - e.Y;
                }
            }
        }
        //
        // Mouse down
        protected override void OnMouseDown(MouseEventArgs e)
        {
            //
            mx = e.X;
            my = e.Y;
            mouseb = true;
            mousemove = false;
            mouseoff = false;
            // mousedown marks the press so the frame loop moves mx2, my2 to the new point. Without
            // it, the first segment of a stroke would join the end of the previous one.
            mousedown = true;
            if (Screen.PrimaryScreen.WorkingArea.Width > 240)
            {
                if (Screen.PrimaryScreen.WorkingArea.Height <= 240)
                {
                    my = e.X;
                    mx = 240 - e.Y;
                }
            }
        }
        //
        // Mouse up
        protected override void OnMouseUp(MouseEventArgs e)
        {
            //
            mx = e.X;
            my = e.Y;
            mouseb = false;
            mousemove = false;
            // mouseoff is what makes buttons act: they fire on the frame after release, not on
            // press.
            mouseoff = true;
            if (Screen.PrimaryScreen.WorkingArea.Width > 240)
            {
                if (Screen.PrimaryScreen.WorkingArea.Height <= 240)
                {
                    my = e.X;
                    mx = 240 - e.Y;
                }
            }
        }

        //
        //
        // Affichage_Stylet function
        //
        //
        private void Affichage_Stylet()
        {
            

            // With the counter above 1, it advances and the current touch point is copied into
            // stylet_x, stylet_y.
            if (i_stylet > 1)
            {
                i_stylet++;
                if (i_stylet > 12)
                    i_stylet = 1;
                stylet_x = mx;
                stylet_y = my;
            }
        }
        //
        //
        // EraseX function
        //
        //
        public void EraseX(int xx, int yy)
        {
            // Keeps the point on the page before the pixel copy. Example: (-5, 400) becomes (0,
            // 319).
            if (xx < 0)
                xx = 0;
            if (yy < 0)
                yy = 0;
            if (xx > 240)
                xx = 239;
            if (yy > 320)
                yy = 319;
            // Copies the pixel at the same place from the blank page Data[1], so erasing restores
            // the page background.
            VsGraph.VsPutPixel(xx, yy, VsGraph.VsGetPixelFromSprite(Data[1], xx, yy));
        }
        public void Erase(int xx, int yy)
        {
            // Repaints the 17 by 17 square from xx-8 to xx+8 and yy-8 to yy+8, one pixel at a time
            // through EraseX. It uses the class fields tx and ty as counters.
            for (ty = 0; ty <= 16; ty++)
            {
                for (tx = 0; tx <= 16; tx++)
                {
                    EraseX(xx + tx - 8, yy + ty - 8);
                }
            }
        }
        //
        //
        // Circle draw function
        //
        //
        public void PutCircleSprite(int xx, int yy)
        {
            // Skips stamps more than 30 pixels left of or above the screen, or more than 20 right
            // of or below it. Other points stamp Brush[2] tinted with Current_color.
            int out1 = 0;
            if (xx < (-30))
                out1 = 1;
            if (xx > (240 + 20))
                out1 = 1;
            if (yy < (-30))
                out1 = 1;
            if (yy > (320 + 20))
                out1 = 1;
            if (out1 == 0)
                VsGraph.VsSpriteAlphaChannelColor(Brush[2], xx, yy, Current_color);

        }
        /// <summary>
        /// Draws a circle outline from x² + y² = r², computing one eighth and mirroring it eight
        /// ways. Example: radius 5 stamps (0,±5) and (±5,0), then x 1 gives y 5, x 2 gives 5 and x
        /// 3 gives 4, and at x 4 y is 3, so the loop stops. Each point is mirrored into all
        /// octants.
        /// </summary>
        public void circleSym8(int xCenter, int yCenter, int radius)
        {
            if (overCalculator == 1) return;
            int x, y;
            int r2 = radius * radius;

            PutCircleSprite(xCenter, yCenter + radius);
            PutCircleSprite(xCenter, yCenter - radius);
            PutCircleSprite(xCenter + radius, yCenter);
            PutCircleSprite(xCenter - radius, yCenter);

            x = 1; y = (int)(System.Math.Sqrt(r2 - 1) + 0.5);
            while (x < y)
            {
                PutCircleSprite(xCenter + x, yCenter + y);
                PutCircleSprite(xCenter + x, yCenter - y);
                PutCircleSprite(xCenter - x, yCenter + y);
                PutCircleSprite(xCenter - x, yCenter - y);
                PutCircleSprite(xCenter + y, yCenter + x);
                PutCircleSprite(xCenter + y, yCenter - x);
                PutCircleSprite(xCenter - y, yCenter + x);
                PutCircleSprite(xCenter - y, yCenter - x);
                x++;
                y = (int)(System.Math.Sqrt(r2 - x * x) + 0.5);
            }
            // When the octant ends exactly on the diagonal, its four points are stamped once here,
            // since the loop stopped before them.
            if (x == y)
            {
                PutCircleSprite(xCenter + x, yCenter + y);
                PutCircleSprite(xCenter + x, yCenter - y);
                PutCircleSprite(xCenter - x, yCenter + y);
                PutCircleSprite(xCenter - x, yCenter - y);
            }
        }
        /// <summary>
        /// For each whole x across the diameter, stamps Brush[2] at the rounded y above and below
        /// the centre, tinted with Current_color.
        /// </summary>
        public void circleSimple(int xCenter, int yCenter, int radius)
        {
            int x, y;
            int r2 = radius * radius;

            for (x = -radius; x <= radius; x++)
            {
                y = (int)(System.Math.Sqrt(r2 - x * x) + 0.5);

                VsGraph.VsSpriteAlphaChannelColor(Brush[2], xCenter + x, yCenter + y, Current_color);
                VsGraph.VsSpriteAlphaChannelColor(Brush[2], xCenter + x, yCenter - y, Current_color);
            }
        }

        /// <summary>
        /// Stamps the current tool's sprite from the start point toward the end point. Running sums
        /// of dx and dy decide when the stamp moves along each axis. CurrentColor 0 draws the
        /// sprite as it is; any other colour tints it with Current_color.
        /// </summary>
        private void line(int startx, int starty, int endx, int endy, int color)
        {

            int numpixels;
            int deltax = 0;
            int deltay = 0;
            if (overCalculator == 1) return;
            int dx, dy, sx, sy;
            //
            //
            dx = endx - startx;
            dy = endy - starty;
            // sx and sy are the tool's stamp spacing, signed toward the end point, so wide brushes
            // move several pixels per step.
            if (dx > 0) sx = brushd[CurrentBrush]; else if (dx == 0) sx = 0; else sx = -brushd[CurrentBrush];
            //
            if (dy > 0) sy = brushd[CurrentBrush]; else if (dy == 0) sy = 0; else sy = -brushd[CurrentBrush];
            //
            dx = System.Math.Abs(dx);
            dy = System.Math.Abs(dy);
            // numpixels is the longer side of the stroke; it sets both the step count and the
            // threshold for the running sums.
            if (dx > dy)
                numpixels = dx;
            else
                numpixels = dy;
            //
            //
            for (t = 1; t <= (numpixels / brushd[CurrentBrush] + 1); t++)
            {
                // Tools 10 and 12 stamp sprite 2 and tools 13 and 14 sprite 4, with that sprite's
                // offset. Tool 11 matches no case and stamps nothing. Tool 15 erases.
                if (CurrentColor == 0)
                {
                    if (CurrentBrush == 0)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 1)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 2)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 3)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 4)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 5)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 6)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    if (CurrentBrush == 7)
                        VsGraph.VsSpriteAlphaChannel(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush]);
                    // Tools 8 and 9 pass 128 as the extra transparency argument.
                    if (CurrentBrush == 8)
                        VsGraph.VsSpriteAlphaChannelTransparent(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], 128);
                    if (CurrentBrush == 9)
                        VsGraph.VsSpriteAlphaChannelTransparent(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], 128);
                    if (CurrentBrush == 10)
                        VsGraph.VsSpriteAlphaChannel(Brush[2], startx - brushl[2] , starty - brushl[2]);
                    if (CurrentBrush == 12)
                        VsGraph.VsSpriteAlphaChannel(Brush[2], startx - brushl[2] , starty - brushl[2]);
                    if (CurrentBrush == 13)
                        VsGraph.VsSpriteAlphaChannel(Brush[4], startx - brushl[4] , starty - brushl[4]);
                    if (CurrentBrush == 14)
                        VsGraph.VsSpriteAlphaChannel(Brush[4], startx - brushl[4] , starty - brushl[4]);
                    // The eraser ignores the colour and repaints from Data[1] in either branch.
                    if (CurrentBrush == 15)
                        Erase(startx, starty);
                }
                else
                {
                    if (CurrentBrush == 0)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 1)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 2)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 3)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 4)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 5)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 6)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 7)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], Current_color);
                    if (CurrentBrush == 8)
                        VsGraph.VsSpriteAlphaChannelTransparentColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], 128, Current_color);
                    if (CurrentBrush == 9)
                        VsGraph.VsSpriteAlphaChannelTransparentColor(Brush[CurrentBrush], startx - brushl[CurrentBrush], starty - brushl[CurrentBrush], 128, Current_color);
                    if (CurrentBrush == 10)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[2], startx - brushl[2], starty - brushl[2], Current_color);
                    if (CurrentBrush == 12)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[2], startx - brushl[2], starty - brushl[2], Current_color);
                    if (CurrentBrush == 13)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[4], startx - brushl[4], starty - brushl[4], Current_color);
                    if (CurrentBrush == 14)
                        VsGraph.VsSpriteAlphaChannelColor(Brush[4], startx - brushl[4], starty - brushl[4], Current_color);
                    if (CurrentBrush == 15)
                        Erase(startx, starty);

                }
                // Each pass adds dx and dy to the sums; a sum above numpixels is lowered by it and
                // moves the stamp one step on that axis. On the longer axis this happens once per
                // pass after the first.
                deltax += dx;
                deltay += dy;
                if (deltax > numpixels) { deltax -= numpixels; startx += sx; }
                if (deltay > numpixels) { deltay -= numpixels; starty += sy; }
               
                //
            }
            //
        }

        //
        //
        // Show_Numbers_Time function
        //
        //
        private void Show_Numbers_Time(long sc, int x, int y)
        {
            // Draws a two-digit value with the images Data[32 + digit], 6 pixels apart. Example:
            // minute 7 splits into 0 and 7 and draws Data[32] then Data[39].
            num1 = sc / 10;
            num2 = sc - (num1 * 10);
            for (int i = 0; i < (2); i++)
            {
                if (i == 0)
                    number = num1;
                if (i == 1)
                    number = num2;
                VsGraph.VsSprite(Data[(32) + number], x + (i * 6), y);
            }
        }
        //
        //
        // Calculator_CheckPoint function
        //
        //
        private void Calculator_CheckPoint(string sc)
        {
            string t = "";
            // CalcFlagPoint tells whether sc holds a point. It uses the class field i.
            CalcFlagPoint = 0;
            for (i = 0; i < sc.Length; i++)
            {
                t = sc.Substring(i, 1);
                if (t == ".")
                    CalcFlagPoint = 1;
            }

        }
        /// <summary>
        /// Copies at most the first ten characters of sc into CalculatorStringScreen. Example:
        /// "3.14159265358" becomes "3.14159265".
        /// </summary>
        private void Calculator_CheckPointString(string sc)
        {
            string t = "";
            int i = 0;
            int j = 0;
            CalculatorStringScreen = "";
            i = sc.Length;
            if (i > 9)
                i = 10;
            for (j = 0; j < i; j++)
            {
                t = sc.Substring(j, 1);
                CalculatorStringScreen = CalculatorStringScreen + t;
            }

        }
        /// <summary>
        /// Sets CalcFlagNegative to 1 when sc holds a minus; nothing here clears it back to 0.
        /// </summary>
        private void Calculator_CheckNegative(string sc)
        {
            string t = "";
            for (i = 0; i < sc.Length; i++)
            {
                t = sc.Substring(i, 1);
                if (t == "-")
                    CalcFlagNegative = 1;
            }
        }
        /// <summary>
        /// Draws the calculator display right-aligned on x. The first pass adds up glyph widths (8
        /// for digits and minus, 3 for the point). The second pass draws each glyph at x + pen -
        /// totalWidth. Example: "12.5" is 8+8+3+8 = 27 wide, so it starts 27 pixels left of x + 2.
        /// </summary>
        private void Show_Numbers_Calc(string sc, int x, int y)
        {
            string t = "";
            int glyphWidth = 0;
            int totalWidth = 0;
            int glyphDrop = 0;
            int pen = 0;
            glyphWidth = 0;
            x += 2;
            // Only the first ten characters are shown.
            Calculator_CheckPointString(sc);
            sc = CalculatorStringScreen;
            for (i = 0; i < sc.Length; i++)
            {
                t = sc.Substring(i, 1);
                glyphDrop = 0;
                // A character other than a digit, minus or point keeps the previous glyph's number
                // and width.
                if (t == "0")
                {
                    number = 0; glyphWidth = 8;
                }
                if (t == "1")
                {
                    number = 1; glyphWidth = 8;
                }
                if (t == "2")
                {
                    number = 2; glyphWidth = 8;
                }
                if (t == "3")
                {
                    number = 3; glyphWidth = 8;
                }
                if (t == "4")
                {
                    number = 4; glyphWidth = 8;
                }
                if (t == "5")
                {
                    number = 5; glyphWidth = 8;
                }
                if (t == "6")
                {
                    number = 6; glyphWidth = 8;
                }
                if (t == "7")
                {
                    number = 7; glyphWidth = 8;
                }
                if (t == "8")
                {
                    number = 8; glyphWidth = 8;
                }
                if (t == "9")
                {
                    number = 9; glyphWidth = 8;
                }
                if (t == "-")
                {
                    number = 10; glyphWidth = 8;
                }
                if (t == ".")
                {
                    // The point is drawn 11 pixels lower than the digits and takes only 3 pixels.
                    number = 11; glyphWidth = 3; glyphDrop = 11;
                }
                totalWidth = totalWidth + glyphWidth;
            }
            glyphWidth = 0;
            for (i = 0; i < sc.Length; i++)
            {
                t = sc.Substring(i, 1);
                glyphDrop = 0;
                if (t == "0")
                {
                    number = 0; glyphWidth = 8;
                }
                if (t == "1")
                {
                    number = 1; glyphWidth = 8;
                }
                if (t == "2")
                {
                    number = 2; glyphWidth = 8;
                }
                if (t == "3")
                {
                    number = 3; glyphWidth = 8;
                }
                if (t == "4")
                {
                    number = 4; glyphWidth = 8;
                }
                if (t == "5")
                {
                    number = 5; glyphWidth = 8;
                }
                if (t == "6")
                {
                    number = 6; glyphWidth = 8;
                }
                if (t == "7")
                {
                    number = 7; glyphWidth = 8;
                }
                if (t == "8")
                {
                    number = 8; glyphWidth = 8;
                }
                if (t == "9")
                {
                    number = 9; glyphWidth = 8;
                }
                if (t == "-")
                {
                    number = 10; glyphWidth = 8;
                }
                if (t == ".")
                {
                    number = 11; glyphWidth = 3; glyphDrop = 11;
                }
                // Data[20] to Data[29] are drawn for digits, Data[30] for a minus and Data[31] for
                // a point.
                VsGraph.VsSpriteAlphaChannel(Data[(20) + number], (x + pen) - totalWidth, y + glyphDrop);
                pen = pen + glyphWidth;
            }
            // When the shown text reaches ten characters, Data[30] is drawn three more times at y
            // + 8, spaced 5 pixels apart, starting 7 pixels left of where the number begins.
            if (sc.Length > 9)
                VsGraph.VsSpriteAlphaChannel(Data[30], (x + pen) - totalWidth - 7, y + 8);
            if (sc.Length > 9)
                VsGraph.VsSpriteAlphaChannel(Data[30], (x + pen) - totalWidth - 12, y + 8);
            if (sc.Length > 9)
                VsGraph.VsSpriteAlphaChannel(Data[30], (x + pen) - totalWidth - 17, y + 8);
        }

        //
        //
        // Show_Numbers function
        //
        //
        private void Show_Numbers(long sc, int x, int y)
        {
            // Draws a two-digit value with the Fonts digits, 9 pixels apart. Page numbers 1 to 99
            // fit.
            num1 = sc / 10;
            num2 = sc - (num1 * 10);
            for (int i = 0; i < (2); i++)
            {
                if (i == 0)
                    number = num1;
                if (i == 1)
                    number = num2;
                VsGraph.VsSpriteAlphaChannel(Fonts[number], x + (i * 9), y);
            }
        }
        //
        //
        // Show_Numbers2 function
        //
        //
        private void Show_Numbers2(long sc, int x, int y)
        {
            // Splits sc into nine digits from the hundred-millions down, clamps each to 0 to 9 and
            // draws them 8 pixels apart. Example: 1234 draws 000001234. A value of a billion or
            // more gives 10 or more in the first place, which is drawn as 9.
            Score_l1 = (sc / 100000000);
            Score_l2 = ((sc - (Score_l1 * 100000000)) / 10000000);
            Score_l3 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000))) / 1000000);
            Score_l4 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000))) / 100000);
            Score_l5 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000) + (Score_l4 * 100000))) / 10000);
            Score_l6 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000) + (Score_l4 * 100000) + (Score_l5 * 10000))) / 1000);
            Score_l7 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000) + (Score_l4 * 100000) + (Score_l5 * 10000) + (Score_l6 * 1000))) / 100);
            Score_l8 = ((sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000) + (Score_l4 * 100000) + (Score_l5 * 10000) + (Score_l6 * 1000) + (Score_l7 * 100))) / 10);
            Score_l9 = sc - ((Score_l1 * 100000000) + (Score_l2 * 10000000) + (Score_l3 * 1000000) + (Score_l4 * 100000) + (Score_l5 * 10000) + (Score_l6 * 1000) + (Score_l7 * 100) + (Score_l8 * 10));
            for (int i = 0; i < 9; i++)
            {
                if (i == 0)
                    number = Score_l1;
                if (i == 1)
                    number = Score_l2;
                if (i == 2)
                    number = Score_l3;
                if (i == 3)
                    number = Score_l4;
                if (i == 4)
                    number = Score_l5;
                if (i == 5)
                    number = Score_l6;
                if (i == 6)
                    number = Score_l7;
                if (i == 7)
                    number = Score_l8;
                if (i == 8)
                    number = Score_l9;
                if (number < 0)
                    number = 0;
                if (number > 9)
                    number = 9;
                VsGraph.VsSpriteAlphaChannel(Fonts[number], x + (i * 8), y);
            }
        }
        //
        //
        // 
        //
        //
        private void SetPageFile(int page)
        {
            // Maps 0 to 99 onto the file name "page<n>.dat". Any other value leaves npage
            // unchanged, so a later save or load goes to the previous file.
            switch (page)
            {
                case 0:
                    npage = "page0.dat";
                    break;
                case 1:
                    npage = "page1.dat";
                    break;
                case 2:
                    npage = "page2.dat";
                    break;
                case 3:
                    npage = "page3.dat";
                    break;
                case 4:
                    npage = "page4.dat";
                    break;
                case 5:
                    npage = "page5.dat";
                    break;
                case 6:
                    npage = "page6.dat";
                    break;
                case 7:
                    npage = "page7.dat";
                    break;
                case 8:
                    npage = "page8.dat";
                    break;
                case 9:
                    npage = "page9.dat";
                    break;
                case 10:
                    npage = "page10.dat";
                    break;
                case 11:
                    npage = "page11.dat";
                    break;
                case 12:
                    npage = "page12.dat";
                    break;
                case 13:
                    npage = "page13.dat";
                    break;
                case 14:
                    npage = "page14.dat";
                    break;
                case 15:
                    npage = "page15.dat";
                    break;
                case 16:
                    npage = "page16.dat";
                    break;
                case 17:
                    npage = "page17.dat";
                    break;
                case 18:
                    npage = "page18.dat";
                    break;
                case 19:
                    npage = "page19.dat";
                    break;
                case 20:
                    npage = "page20.dat";
                    break;
                case 21:
                    npage = "page21.dat";
                    break;
                case 22:
                    npage = "page22.dat";
                    break;
                case 23:
                    npage = "page23.dat";
                    break;
                case 24:
                    npage = "page24.dat";
                    break;
                case 25:
                    npage = "page25.dat";
                    break;
                case 26:
                    npage = "page26.dat";
                    break;
                case 27:
                    npage = "page27.dat";
                    break;
                case 28:
                    npage = "page28.dat";
                    break;
                case 29:
                    npage = "page29.dat";
                    break;
                case 30:
                    npage = "page30.dat";
                    break;
                case 31:
                    npage = "page31.dat";
                    break;
                case 32:
                    npage = "page32.dat";
                    break;
                case 33:
                    npage = "page33.dat";
                    break;
                case 34:
                    npage = "page34.dat";
                    break;
                case 35:
                    npage = "page35.dat";
                    break;
                case 36:
                    npage = "page36.dat";
                    break;
                case 37:
                    npage = "page37.dat";
                    break;
                case 38:
                    npage = "page38.dat";
                    break;
                case 39:
                    npage = "page39.dat";
                    break;
                case 40:
                    npage = "page40.dat";
                    break;
                case 41:
                    npage = "page41.dat";
                    break;
                case 42:
                    npage = "page42.dat";
                    break;
                case 43:
                    npage = "page43.dat";
                    break;
                case 44:
                    npage = "page44.dat";
                    break;
                case 45:
                    npage = "page45.dat";
                    break;
                case 46:
                    npage = "page46.dat";
                    break;
                case 47:
                    npage = "page47.dat";
                    break;
                case 48:
                    npage = "page48.dat";
                    break;
                case 49:
                    npage = "page49.dat";
                    break;
                case 50:
                    npage = "page50.dat";
                    break;
                case 51:
                    npage = "page51.dat";
                    break;
                case 52:
                    npage = "page52.dat";
                    break;
                case 53:
                    npage = "page53.dat";
                    break;
                case 54:
                    npage = "page54.dat";
                    break;
                case 55:
                    npage = "page55.dat";
                    break;
                case 56:
                    npage = "page56.dat";
                    break;
                case 57:
                    npage = "page57.dat";
                    break;
                case 58:
                    npage = "page58.dat";
                    break;
                case 59:
                    npage = "page59.dat";
                    break;
                case 60:
                    npage = "page60.dat";
                    break;
                case 61:
                    npage = "page61.dat";
                    break;
                case 62:
                    npage = "page62.dat";
                    break;
                case 63:
                    npage = "page63.dat";
                    break;
                case 64:
                    npage = "page64.dat";
                    break;
                case 65:
                    npage = "page65.dat";
                    break;
                case 66:
                    npage = "page66.dat";
                    break;
                case 67:
                    npage = "page67.dat";
                    break;
                case 68:
                    npage = "page68.dat";
                    break;
                case 69:
                    npage = "page69.dat";
                    break;
                case 70:
                    npage = "page70.dat";
                    break;
                case 71:
                    npage = "page71.dat";
                    break;
                case 72:
                    npage = "page72.dat";
                    break;
                case 73:
                    npage = "page73.dat";
                    break;
                case 74:
                    npage = "page74.dat";
                    break;
                case 75:
                    npage = "page75.dat";
                    break;
                case 76:
                    npage = "page76.dat";
                    break;
                case 77:
                    npage = "page77.dat";
                    break;
                case 78:
                    npage = "page78.dat";
                    break;
                case 79:
                    npage = "page79.dat";
                    break;
                case 80:
                    npage = "page80.dat";
                    break;
                case 81:
                    npage = "page81.dat";
                    break;
                case 82:
                    npage = "page82.dat";
                    break;
                case 83:
                    npage = "page83.dat";
                    break;
                case 84:
                    npage = "page84.dat";
                    break;
                case 85:
                    npage = "page85.dat";
                    break;
                case 86:
                    npage = "page86.dat";
                    break;
                case 87:
                    npage = "page87.dat";
                    break;
                case 88:
                    npage = "page88.dat";
                    break;
                case 89:
                    npage = "page89.dat";
                    break;
                case 90:
                    npage = "page90.dat";
                    break;
                case 91:
                    npage = "page91.dat";
                    break;
                case 92:
                    npage = "page92.dat";
                    break;
                case 93:
                    npage = "page93.dat";
                    break;
                case 94:
                    npage = "page94.dat";
                    break;
                case 95:
                    npage = "page95.dat";
                    break;
                case 96:
                    npage = "page96.dat";
                    break;
                case 97:
                    npage = "page97.dat";
                    break;
                case 98:
                    npage = "page98.dat";
                    break;
                case 99:
                    npage = "page99.dat";
                    break;
            }
        }

        private void checkpage()
        {
            // Gives the current page position the lowest file number from 1 to 99 whose xpage
            // entry is 0 and marks it taken. Setting j to 100 ends the loop after the first find.
            // Example: files 1 and 3 taken, so the page gets file 2. With all 99 taken, xnpage is
            // left as it was.
            for (int j = 1; j <= 99; j++)
            {
                if (xpage[j] == 0)
                {
                    xnpage[CurrentPage] = j;
                    xpage[j] = 1;
                    j = 100;
                }
            }
        }
        private void deletepage()
        {
            // Moves every page position after CurrentPage down by one, so the next page takes the
            // deleted page's place. The last step copies entry 100 into 99.
            for (int j = CurrentPage; j <= 99; j++)
            {
                xnpage[j] = xnpage[j + 1];
            }
        }

        //
        //
        // Check_Loaded function
        //
        //
        private void Check_Loaded()
        {
        }
        //
        //
        // Debug memory function
        //
        //
        private void Debug_Memory()
        {
            // Fills memory2 and memory3 with total and available physical memory and memory1 with
            // the free bytes on the volume holding chm.
            UInt64 FreeBytesAvailable = 0, TotalNumberOfBytes = 0, TotalNumberOfFreeBytes = 0;
            UInt32 dwMemoryLoad = 0;
            UInt32 dwTotalPhys = 0;
            UInt32 dwAvailPhys = 0;
            MemoryStatus.GetSystemMemoryDivision(ref dwMemoryLoad, ref dwTotalPhys, ref dwAvailPhys);
            MemoryStatus.GlobalMemoryStatus(memStatus);
            memory2 = memStatus.dwTotalPhys;
            memory3 = memStatus.dwAvailPhys;

            Folders.GetDiskFreeSpaceEx(chm, ref FreeBytesAvailable, ref TotalNumberOfBytes, ref TotalNumberOfFreeBytes);
            memory1 = Convert.ToInt32(TotalNumberOfFreeBytes);
        }
        //
        //
        // Check_Loaded_Delete function
        //
        //
        private void Check_Loaded_Delete()
        {
        }

        private void Check_Power()
        {
            // The flags change only when the call returns 1; otherwise the previous values stay.
            // Example: 15 percent sets Power_Low, Power_Low_30 and Power_Low_20 and clears the 10
            // and 5 flags.
            if (PowerStatus.GetSystemPowerStatusEx(status, false) == 1)
            {
                if (status.BatteryLifePercent < 30)
                    Power_Low = 1; else Power_Low = 0;
                if (status.BatteryLifePercent < 30)
                    Power_Low_30 = 1; else Power_Low_30 = 0;
                if (status.BatteryLifePercent < 20)
                    Power_Low_20 = 1; else Power_Low_20 = 0;
                if (status.BatteryLifePercent < 10)
                    Power_Low_10 = 1; else Power_Low_10 = 0;
                if (status.BatteryLifePercent < 5)
                    Power_Low_5 = 1; else Power_Low_5 = 0;
            }
        }
        /// <summary>
        /// Shows the page at CurrentPage. Its file is loaded into Data[0] when it exists; otherwise
        /// the blank page Data[1] is drawn and captured into Data[0]. Then Data[0] is drawn and
        /// copied into Data[10], the snapshot the restore button and shape tools go back to.
        /// </summary>
        private void PageLoad()
        {
            // A freshly loaded page counts as unchanged until the stylus paints on it.
            SaveChange = 0;
            SetPageFile(xnpage[CurrentPage]);
            if (File.Exists(chm + npage))
            {
                // The old page image is freed before the file replaces it.
                VsGraph.VsFreeData(Data[0]);
                Data[0] = VsGraph.VsLoadData(chm + npage, 0, -1);
            }
            else
            {
                VsGraph.VsSprite(Data[1], 0, 0);
                VsGraph.VsCaptureBuffer(Data[0]);
            }
            VsGraph.VsRawToBuffer(Data[0]);
            VsGraph.VsCaptureBuffer(Data[10]);
        }
        /// <summary>
        /// First-run language dialog. It loads one of two image pairs depending on varxx, then
        /// loops drawing the blank page, the bar, the chosen language's image and a marker over the
        /// choice. Tapping either language area sets SoftLanguage, and the OK area ends the loop.
        /// </summary>
        void showdialogue_intro()
        {
            if (varxx == "Ajfapoingzpaour2noufsS")
            {
                Data[50] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(22), 22);
                Data[51] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(18), 18);
            }
            else
            {
                Data[50] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(19), 19);
                Data[51] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(15), 15);
            }


            int k = 0;
            // The loop ends only through the OK area. m_done is set back to false afterwards,
            // because notepad's own loop tests the same flag.
            while (!m_done)
            {
                VsGraph.VsSprite(Data[1], 0, 0);
                Show_Layers();
                //

                //
                if (mouseb == false)
                    i_stylet = 0;
                if ((i_stylet == 0) && (mouseb == true))
                    i_stylet = 2;
                //

                x1 = 75;
                y1 = 238 - 36;
                x2 = 110;
                y2 = 248 - 36;
                // Each area acts on the frame after release, when mousemove is false and mouseoff
                // true. Language 0 spans x 75 to 110, language 1 x 115 to 160, both y 202 to 212.
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                            SoftLanguage = 0;
                    }
                }
                x1 = 115;
                y1 = 238 - 36;
                x2 = 160;
                y2 = 248 - 36;
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                            SoftLanguage = 1;
                    }
                }
                x1 = 105;
                y1 = 264 - 36;
                x2 = 126;
                y2 = 276 - 36;
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                            m_done = true;
                    }
                }


               
                // The transparency argument 255 - k falls by 8 per frame and reaches 0 on the 32nd
                // frame, where it stays.
                k = k + 8;
                if (k > 255)
                    k = 255;

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannelTransparent(Data[50], 0, 44 - 1, 255 - k);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannelTransparent(Data[51], 0, 46 - 1, 255 - k);

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannelTransparent(Data[50], 0, 44 - 1, 255 - k);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannelTransparent(Data[51], 0, 46 - 1, 255 - k);

                // The marker moves 40 pixels right for language 1.
                VsGraph.VsSpriteAlphaChannelTransparent(Data[11], 86 + 2 + (SoftLanguage * 40), 238 - 36 - 6, 255 - k);
             
                // Lets the mouse handlers and timers run, so the next pass sees the latest touch.
                Application.DoEvents();

                ShowFrame();
            }
            VsGraph.VsFreeData(Data[50]);
            VsGraph.VsFreeData(Data[51]);
            VsGraph.VsSprite(Data[1], 0, 0);
            m_done = false;
        }
    
        /// <summary>
        /// Asks whether to delete the page. Yes (x 40 to 90, y 179 to 202) sets DeleteConfirmed
        /// true and No (x 135 to 196) sets it false; both end the loop. Each pass redraws Data[0]
        /// first, so the page stays visible under the dialog.
        /// </summary>
        void showdialogue_delete()
        {

            Data[50] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(20), 20);
            Data[51] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(16), 16);

            while (!m_done)
            {
                VsGraph.VsRawToBuffer(Data[0]);
                Show_Layers();
                //

                //
                if (mouseb == false)
                    i_stylet = 0;
                if ((i_stylet == 0) && (mouseb == true))
                    i_stylet = 2;


                x1 = 40;
                y1 = 179;
                x2 = 90;
                y2 = 202;
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                        {
                            m_done = true;
                            DeleteConfirmed = true;
                        }
                    }
                }
                x1 = 135;
                y1 = 179;
                x2 = 196;
                y2 = 202;
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                        {
                            m_done = true;
                            DeleteConfirmed = false;
                        }
                    }
                }

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannel(Data[50], 0, 46 - 1);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannel(Data[51], 0, 46 - 1);

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannel(Data[50], 0, 46 - 1);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannel(Data[51], 0, 46 - 1);

                Application.DoEvents();

                ShowFrame();
            }

            VsGraph.VsFreeData(Data[50]);
            VsGraph.VsFreeData(Data[51]);

            VsGraph.VsRawToBuffer(Data[0]);
            // Cleared so the caller's frame loop, which tests the same flag, keeps running.
            m_done = false;
        }
        /// <summary>
        /// Shows the low-space notice over the page until its OK area is tapped. The area is the
        /// same rectangle as the intro's OK.
        /// </summary>
        void showdialogue_memory()
        {
            Data[50] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(21), 21);
            Data[51] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(17), 17);


            while (!m_done)
            {
                VsGraph.VsRawToBuffer(Data[0]);
                Show_Layers();
                //

                //
                if (mouseb == false)
                    i_stylet = 0;
                if ((i_stylet == 0) && (mouseb == true))
                    i_stylet = 2;


                x1 = 105;
                y1 = 264 - 36;
                x2 = 126;
                y2 = 276 - 36;
                if (mousemove == false)
                {
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        if (mouseoff == true)
                            m_done = true;
                    }
                }

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannel(Data[50], 0, 46 - 1);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannel(Data[51], 0, 46 - 1);

                if (SoftLanguage == 0)
                    VsGraph.VsSpriteAlphaChannel(Data[50], 0, 46 - 1);
                if (SoftLanguage == 1)
                    VsGraph.VsSpriteAlphaChannel(Data[51], 0, 46 - 1);

                Application.DoEvents();
                ShowFrame();
            }

            VsGraph.VsFreeData(Data[50]);
            VsGraph.VsFreeData(Data[51]);

            VsGraph.VsRawToBuffer(Data[0]);
            m_done = false;
        }

        //
        //
        // Save datapage & Save Datainfo function
        //
        //
        private void SaveDataInfo()
        {
            // Rewrites info.vsd as text with one number per line: CurrentPage, TotalPage,
            // SoftLanguage, then xpage[0..99] and xnpage[0..99], 203 lines in all. notepad reads
            // them back in this order. It writes only when the file already exists; notepad
            // creates it on first run.
            string infoFile = chm + "info.vsd";
            if (File.Exists(infoFile))
            {
                using (sw = File.CreateText(infoFile))
                {
                    sw.WriteLine(CurrentPage);
                    sw.WriteLine(TotalPage);
                    sw.WriteLine(SoftLanguage);
                    for (t = 0; t <= 99; t++)
                    {
                        sw.WriteLine(xpage[t]);
                    }
                    for (t = 0; t <= 99; t++)
                    {
                        sw.WriteLine(xnpage[t]);
                    }
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// Writes Data[0] to the file named by npage, so SetPageFile must have run for CurrentPage
        /// first.
        /// </summary>
        private void SavePage()
        {
            //
            //
            if (SaveChange == 1)
            {

                // The length is 320 * 240 * 2 + 4 = 153,604 bytes, the size Data[0] and Data[10]
                // are allocated with.
                VsGraph.VsSaveData(chm + npage, Data[0], 320 * 240 * 2 + 4);
            }
            //
        }
        /// <summary>
        /// Saves the current page and, if the volume is nearly full, warns and undoes that save.
        /// The caller reads the result from enoughSpace.
        /// </summary>
        private void SavePageIfSpace()
        {
            UInt64 FreeBytesAvailable = 0, TotalNumberOfBytes = 0, TotalNumberOfFreeBytes = 0;
            Folders.GetDiskFreeSpaceEx(chm, ref FreeBytesAvailable, ref TotalNumberOfBytes, ref TotalNumberOfFreeBytes);


            SavePage();
            enoughSpace = 1;

            // Free space is measured before the save. Under 2,048,000 bytes, the warning dialog
            // runs and a file just written for the current page is deleted; the page stays marked
            // changed, so a later save writes it again. Setting enoughSpace to 0 tells the caller
            // not to add a page.
            if (TotalNumberOfFreeBytes < 2048000)
            {
                enoughSpace = 0;
                showdialogue_memory();
                if (SaveChange == 1)
                    File.Delete(chm + npage);
            }
            //
        }
        //
        //
        // Show_Screen function
        //
        //
        private void Show_Screen()
        {
            // Counts each shown frame; timer3 turns the count into fps.
            fps_c++;
            if (showfps == 1)
            {
                x1 = 0;
                y1 = 100;
                // Splits fps into hundreds, tens and units for the three-digit display. Example:
                // 57 gives 0, 5, 7.
                num1 = fps / 100;
                num2 = (fps - (num1 * 100)) / 10;
                num3 = fps - ((num1 * 100) + (num2 * 10));
                for (int i = 0; i < (3); i++)
                {
                    if (i == 0)
                        number = num1;
                    if (i == 1)
                        number = num2;
                    if (i == 2)
                        number = num3;
                    VsGraph.VsSpriteAlphaChannel(Fonts[number], x1 + (i * 8), y1);
                }
            }
            
            // Handles pending input and timer ticks, then ShowFrame sends the buffer to the
            // screen.
            Application.DoEvents();
            ShowFrame();
        }
        //
        // Notepad function
        //
        //
        private void notepad()
        {
            // m_Input is polled with Update once per frame and asked for the left and right arrow
            // keys.
            VsInput m_Input = new VsInput();		// the hardware keys
            m_Input.RegisterAllHardwareKeys();

            //
            // Loading sprite & background in memory CHM = Path_to_the_file
            //
           
            Data[1] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(3));
            // Images come from alldata.vsd by table index. Later use gives their roles: Data[1]
            // blank page, Data[3] to Data[5] previous, next and exit buttons, Data[6] and Data[7]
            // layers at 0,0, Data[13] calculator and Data[14] key highlight. Data[15] and Data[18]
            // are the calculator and delete buttons, Data[17] the colour panel, and Data[20] to
            // Data[41] calculator and clock glyphs.
            Data[2] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(2), 2);
           
            Data[3] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(67), 67);
            Data[4] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(65), 65);
            Data[5] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(64), 64);
            
            Fonts[0] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(14), 14);
            Fonts[1] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(13), 13);
            Fonts[2] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(12), 12);
            Fonts[3] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(11), 11);
            Fonts[4] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(10), 10);
            Fonts[5] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(9), 9);
            Fonts[6] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(8), 8);
            Fonts[7] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(7), 7);
            Fonts[8] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(6), 6);
            Fonts[9] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(5), 5);
            Fonts[10] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(4), 4);

            Brush[1] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(57), 57);
            Brush[2] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(56), 56);
            Brush[3] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(55), 55);
            Brush[4] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(54), 54);
            Brush[5] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(53), 53);
            Brush[6] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(52), 52);
            Brush[7] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(51), 51);
            Brush[8] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(50), 50);
            Brush[9] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(49), 49);
           
            Data[6] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(63), 63);
            Data[7] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(62), 62);
            Data[8] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(61), 61);
            Data[9] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(60), 60);
            // Data[10] is allocated at page size and holds the snapshot of the page taken before a
            // stroke or shape.
            Data[10] = VsGraph.VsAllocData(320 * 240 * 2 + 4);
            Data[11] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(58), 58);
            Data[12] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(66), 66);
            
            Data[13] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(48), 48);
            Data[14] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(47), 47);
            
            Data[15] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(46), 46);
            Data[16] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(45), 45);
            Data[17] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(1), 1);
            Data[18] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(0), 0);
            
            Data[20] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(44), 44);
            Data[21] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(43), 43);
            Data[22] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(42), 42);
            Data[23] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(41), 41);
            Data[24] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(40), 40);
            Data[25] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(39), 39);
            Data[26] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(38), 38);
            Data[27] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(37), 37);
            Data[28] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(36), 36);
            Data[29] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(35), 35);
            Data[30] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(34), 34);
            Data[31] = VsGraph.VsLoadData(chm + "alldata.vsd", VsGraph.VsGetTabVsd(33), 33);
            Data[32] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(32));
            Data[33] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(31));
            Data[34] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(30));
            Data[35] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(29));
            Data[36] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(28));
            Data[37] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(27));
            Data[38] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(26));
            Data[39] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(25));
            Data[40] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(24));
            Data[41] = VsGraph.VsLoadBmp8(chm + "alldata.vsd", VsGraph.VsGetTabVsd(23));

            // 
            // Start timers
            //
            timer1.Enabled = true;
            timer2.Enabled = true;
            //
            //
            if ((Screen.PrimaryScreen.WorkingArea.Width < 241) && (Screen.PrimaryScreen.WorkingArea.Height < 241))
                squared_y = 80;

            // Draws the blank page so the screen holds it if a new page buffer is filled from the
            // screen below.
            VsGraph.VsSprite(Data[1], 0, 0);
            
            
            CurrentPage = 1;
           
            // Starting state: only file 1 is taken and page 1 uses it. When info.vsd exists, the
            // reader below replaces all of this.
            for (t = 1; t <= 99; t++)
            {
                xpage[t] = 0;
            }
            xpage[1] = 1;
            xnpage[1] = 1;
            string infoFile = chm + "info.vsd";
            SoftLanguage = 0;
            // First run: with no info.vsd, the language dialog runs and the starting state is
            // written out. The reader below then reads it back, so both paths continue from the
            // file.
            if (!File.Exists(infoFile))
            {
                showdialogue_intro();

                using (sw = File.CreateText(infoFile))
                {
                    sw.WriteLine(CurrentPage);
                    sw.WriteLine(TotalPage);
                    sw.WriteLine(SoftLanguage);
                    for (t = 0; t <= 99; t++)
                    {
                        sw.WriteLine(xpage[t]);
                    }
                    for (t = 0; t <= 99; t++)
                    {
                        sw.WriteLine(xnpage[t]);
                    }
                }
                sw.Close();
            }

            // Reads the 203 lines in the order SaveDataInfo writes them. A missing line reads as
            // null, which Convert.ToInt32 turns into 0; a line that is not a number throws
            // FormatException.
            using (StreamReader sr = File.OpenText(infoFile))
            {
                string line1;

                line1 = sr.ReadLine();
                CurrentPage = Convert.ToInt32(line1);
                line1 = sr.ReadLine();
                TotalPage = Convert.ToInt32(line1);
                line1 = sr.ReadLine();
                SoftLanguage = Convert.ToInt32(line1);
                for (t = 0; t <= 99; t++)
                {
                    line1 = sr.ReadLine();
                    xpage[t] = Convert.ToInt32(line1);
                }
                for (t = 0; t <= 99; t++)
                {
                    line1 = sr.ReadLine();
                    xnpage[t] = Convert.ToInt32(line1);
                }
            }
            //
            SetPageFile(xnpage[CurrentPage]);

            // Without a file, Data[0] is allocated afresh and filled from the screen, which holds
            // the blank page drawn above.
            if (File.Exists(chm + npage))
            {
                VsGraph.VsFreeData(Data[0]);
                Data[0] = VsGraph.VsLoadData(chm + npage, 0, -1);
            }
            else
            {
                VsGraph.VsFreeData(Data[0]);
                Data[0] = VsGraph.VsAllocData(320 * 240 * 2 + 4);
                VsGraph.VsCaptureBuffer(Data[0]);
            }
            VsGraph.VsRawToBuffer(Data[0]);
            VsGraph.VsCaptureBuffer(Data[10]);
            //
            //
            //
            //
            CurrentBrush = 2;
            // Frame counter that stops at 4; the first frame skips VsBeginBufferToScreen and
            // Show_Screen.
            int draw = 0;
            //
            //
            inputPanel1.Enabled = false;

            // Clears input left over from the intro dialog, so its last release does not act as a
            // tap in the first frame.
            mousemove = false;
            mouseoff = false;
            exitover = false;
            prevover = false;
            nextover = false;
            dropover = false;
            mouseb = false;
            mousedown = false;
            mx = 0;
            my = 0;
            //
            //
            //

            //
            // Visual studio GO GO GO !!!!!!

            i_exit = 0;

            // Each frame polls the keys and hit-tests the exit, next, previous, delete,
            // colour-panel and calculator buttons. It then tests the toolbar and calculator keys,
            // paints with the current tool, draws the layers and presents the frame. Picking a
            // colour jumps straight to the frame end.
            while (!m_done)
            {
                if (draw > 0)
                    VsGraph.VsBeginBufferToScreen();

                m_Input.Update();
                //
                //
                //
                int arrowKey = 0;
                
                //
                // Affichage_Stylet Stylet virtuel


                //
                if (mouseb == false)
                    i_stylet = 0;
                // The virtual stylus counter starts at 2 on the first frame of a press.
                if ((i_stylet == 0) && (mouseb == true))
                    i_stylet = 2;
                x1 = 96;
                y1 = 295 - squared_y;
                x2 = 134;
                y2 = 320 - squared_y;
                // The pattern used by each button: mx, my are saved. If the stylus was just
                // released while this button was not hovered, they become -1 so the release cannot
                // trigger it. Then the rectangle is tested and the point restored. A tap counts
                // only when the stylus was already over the same button before release.
                if (mousemove == false && i_exit == 0)
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && exitover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {

                        exitover = true;

                        if (mouseoff == true)
                        {
                            // Exit only ends the loop; the page and info.vsd are saved after it.
                            m_done = true;
                        }
                    }
                    else
                    {
                        exitover = false;
                    }
                    mx = mxz;
                    my = myz;
                }

                //
                VsGraph.VsRawToBuffer(Data[0]);
                // The page image was just redrawn from Data[0], so this frame's painting starts
                // from the saved page.
                arrowKey = 0;
                // The right arrow key acts like tapping the next button.
                if (m_Input.KeyPressed((int)Keys.Right))
                    arrowKey = 1;
                x1 = 204;
                y1 = 274 - squared_y;
                x2 = 240;
                y2 = 320 - squared_y;
                if ((mousemove == false && i_exit == 0))
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && nextover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    // With the stylus lifted, mouseoff stays true, so the right arrow turns the
                    // page. pagenextonetime turns it once for as long as KeyPressed keeps
                    // reporting the key.
                    if ((mx >= x1 && mx <= x2 && my >= y1 && my <= y2) || arrowKey == 1)
                    {

                        nextover = true;

                        if (mouseoff == true)
                        {
                            mousedraw = 1;

                            pagenextonetime = pagenextonetime + 1;
                            if (pagenextonetime == 1)
                            {
                                // info.vsd is written while CurrentPage still names the page being
                                // left; it is written again on exit.
                                SaveDataInfo();
                                SetPageFile(xnpage[CurrentPage]);

                                // Preset to 1 so that moving to an existing page, which never
                                // checks space, goes ahead.
                                enoughSpace = 1;
                                CurrentPage = CurrentPage + 1;
                                // CurrentPage is raised only to test whether this tap adds a page.
                                // It is then lowered so the save goes to the current page's file.
                                // Adding a page goes through SavePageIfSpace with its free-space
                                // check; moving to an existing page saves without it.
                                if (CurrentPage > TotalPage)
                                {
                                    CurrentPage = CurrentPage - 1;
                                    SavePageIfSpace();

                                }
                                else
                                {
                                    CurrentPage = CurrentPage - 1;
                                    SavePage();
                                }
                                // Example: on page 3 of 3, the tap makes page 4, sets TotalPage to
                                // 4, binds the lowest free file through checkpage, then loads it.
                                // If SavePageIfSpace found too little space, enoughSpace is 0 and
                                // the page does not move.
                                if (enoughSpace == 1)
                                {

                                    CurrentPage = CurrentPage + 1;
                                    if (CurrentPage > TotalPage)
                                    {
                                        TotalPage = CurrentPage;
                                        checkpage();
                                    }
                                    // When varxx equals this fixed string, the pad is held to
                                    // three pages. Otherwise it is held to 99, the highest number
                                    // SetPageFile names.
                                    if (varxx == "Ajfapoingzpaour2noufsS")
                                    {
                                        if (TotalPage > 3)
                                            TotalPage = 3;
                                        if (CurrentPage > 3)
                                            CurrentPage = 3;
                                    }
                                    else
                                    {
                                        if (TotalPage > 99)
                                            TotalPage = 99;
                                        if (CurrentPage > 99)
                                            CurrentPage = 99;
                                    }
                                    //
                                    //
                                    PageLoad();
                                }
                            }
                        }
                    }
                    else
                    {

                        nextover = false;
                        // Leaving the button rearms it for the next tap.
                        pagenextonetime = 0;
                    }
                    mx = mxz;
                    my = myz;
                }


                x1 = 0;
                y1 = 274 - squared_y;
                x2 = 36;
                y2 = 320 - squared_y;
                arrowKey = 0;
                // The left arrow key acts like tapping the previous button.
                if (m_Input.KeyPressed((int)Keys.Left))
                    arrowKey = 1;
              
                if (mousemove == false && i_exit == 0)
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && prevover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    if ((mx >= x1 && mx <= x2 && my >= y1 && my <= y2) || arrowKey == 1)
                    {

                        prevover = true;

                        if (mouseoff == true)
                        {
                            // Saves the page, steps back one and loads that page. On page 1 it
                            // saves and then reloads page 1.
                            pageprevonetime = pageprevonetime + 1;
                            if (pageprevonetime == 1)
                            {
                                SaveDataInfo();

                                SetPageFile(xnpage[CurrentPage]);

                                SavePage();
                                CurrentPage = CurrentPage - 1;
                                if (TotalPage < 1)
                                    TotalPage = 1;
                                if (CurrentPage < 1)
                                    CurrentPage = 1;

                                //
                                //
                                PageLoad();
                            }

                        }
                    }
                    else
                    {

                        prevover = false;
                        pageprevonetime = 0;
                    }
                    mx = mxz;
                    my = myz;
                }



                x1 = 48;
                y1 = 285 - squared_y;
                x2 = 76;
                y2 = 320 - squared_y;
                if (mousemove == false)
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && dropover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {

                        // The delete dialog runs its own frame loop inside this frame, and this
                        // loop continues after it returns.
                        dropover = true;
                        if (mouseoff == true)
                        {
                            // This runs a nested frame loop until Yes or No is tapped.
                            // DeleteConfirmed carries the answer.
                            showdialogue_delete();

                            // On yes, the blank page is captured into Data[0], the page's file is
                            // deleted and its number freed, later positions shift down and the
                            // count drops by one. If that was the last page, CurrentPage steps
                            // back. Example: on page 3 of 3, delete leaves 2 pages and shows page
                            // 2.
                            if (DeleteConfirmed)
                            {
                                SaveDataInfo();
                                VsGraph.VsSprite(Data[1], 0, 0);
                                VsGraph.VsCaptureBuffer(Data[0]);
                                delpageonetime = delpageonetime + 1;
                                if (delpageonetime == 1)
                                {
                                    TotalPage = TotalPage - 1;
                                    SetPageFile(xnpage[CurrentPage]);

                                    File.Delete(chm + npage);
                                    xpage[xnpage[CurrentPage]] = 0;
                                    deletepage();
                                    if (TotalPage < CurrentPage)
                                        CurrentPage = CurrentPage - 1;
                                    if (CurrentPage > TotalPage)
                                        TotalPage = CurrentPage;

                                    if (TotalPage < 1)
                                        TotalPage = 1;
                                    if (CurrentPage < 1)
                                        CurrentPage = 1;

                                    //
                                    PageLoad();
                                }
                            }
                        }
                    }
                    else
                    {

                        dropover = false;
                        delpageonetime = 0;
                    }
                    mx = mxz;
                    my = myz;
                }

                //
                x1 = 9;
                // The colour panel's area. Touching it sets menuover, which stops the brush from
                // painting under the panel.
                y1 = 23 - ColorScroll;
                x2 = 73;
                y2 = 137 - ColorScroll;
                if (mousemove == false)
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && menuover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        menuover = true;
                    }
                    else
                    {
                        menuover = false;
                    }
                    mx = mxz;
                    my = myz;
                }




                // The tab at the panel's lower edge toggles it: fully shown (0) starts it sliding
                // up, fully up (94) starts it sliding down. It has no -1 mask, so any release over
                // the tab counts.
                x1 = 42;
                y1 = 126 - ColorScroll;
                x2 = 60;
                y2 = 138 - ColorScroll;

                if (mousemove == false)
                {
                    mxz = mx;
                    myz = my;

                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        menuover = true;
                        if (mouseoff == true)
                        {
                            if (ColorScroll == 0)
                                ColorScrollMove = 1;
                            if (ColorScroll == 94)
                                ColorScrollMove = 2;
                        }
                    }
                    else
                    {
                        menuover = false;
                    }
                    mx = mxz;
                    my = myz;
                }
                // Example: from 0, steps of 4 pass 94 on the 24th frame and stop at 94. From 94,
                // steps of 5 pass 0 on the 19th frame and stop at 0.
                if (ColorScrollMove == 1)
                {
                    ColorScroll = ColorScroll + 4;
                    if (ColorScroll > 94)
                    {
                        ColorScroll = 94; ColorScrollMove = 0;
                    }
                }
                if (ColorScrollMove == 2)
                {
                    ColorScroll = ColorScroll - 5;
                    if (ColorScroll < 0)
                    { ColorScroll = 0; ColorScrollMove = 0; }
                }
                //
                x1 = 5;
                y1 = 31 - ColorScroll;
                x2 = 77;
                y2 = 121 - ColorScroll;
                // While the panel is fully shown, touching its inner area picks a colour. The
                // pixel read under the stylus at the end of the previous frame becomes
                // Pickup_color, and colour 6 is selected. The goto skips the toolbar, calculator
                // and painting, so picking never paints.
                if (ColorScroll == 0)
                {
                    mxz = mx;
                    myz = my;

                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {
                        menuover = true;
                        Pickup_color = Always_pickup_color;
                        CurrentColor = 6;
                        mem_mx = mx;
                        mem_my = my;
                        goto endOfFrame;
                    }
                    mx = mxz;
                    my = myz;
                }

                //
                x1 = 150;
                // Each release on the calculator button shows the calculator and moves it to the
                // next of four places, wrapping from 3 to 0.
                y1 = 285 - squared_y;
                x2 = 178;
                y2 = 320 - squared_y;
                if (mousemove == false)
                {
                    mxz = mx;
                    myz = my;
                    if (mouseoff == true && calcover == false)
                    {
                        mx = (-1);
                        my = (-1);
                    }
                    if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                    {

                        calcover = true;
                        if (mouseoff == true)
                        {
                            show_calculator = 1;
                            show_calculator_pos = show_calculator_pos + 1;
                            if (show_calculator_pos == 4)
                                show_calculator_pos = 0;
                        }

                    }
                    else
                    {

                        calcover = false;
                    }
                    mx = mxz;
                    my = myz;
                }
                //
                if (calcover == false)
                {
                    // Tests the 20 toolbar rectangles. The first hit sets toolover and, on
                    // release, applies that button; t = 20 then ends the loop. Each rectangle
                    // missed before it clears toolover, so toolover stays true only after a hit.
                    for (t = 0; t < 20; t++)
                    {
                        x1 = tx1[t];
                        y1 = ty1[t];
                        x2 = tx2[t];
                        y2 = ty2[t];
                        // Rectangle 19 is the pickup swatch on the colour panel: button 3's
                        // rectangle moved down 106 pixels, 16 wider and 10 taller, moving with
                        // ColorScroll.
                        if (t == 19)
                        {
                            x1 = tx1[3];
                            y1 = 106 + ty1[3] - ColorScroll;
                            x2 = tx2[3] + 16;
                            y2 = 106 + ty2[3] + 10 - ColorScroll;
                        }
                        if (mousemove == false && i_exit == 0)
                        {
                            if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                            {
                                //
                                toolover = true;
                                // Toolbar buttons have no -1 mask, so a release over one applies
                                // it even when the press began elsewhere.
                                if (mouseoff == true)
                                {
                                    if (t == 0)
                                    { CurrentColor = 0; ColorJump = 0; };
                                    if (t == 1)
                                    { CurrentColor = 1; ColorJump = 9; };
                                    if (t == 2)
                                    { CurrentColor = 2; ColorJump = 9 * 5; };
                                    if (t == 3)
                                    { CurrentColor = 3; ColorJump = 9 * 2; };
                                    if (t == 4)
                                    { CurrentColor = 4; ColorJump = 9 * 3; };
                                    if (t == 5)
                                    { CurrentColor = 5; ColorJump = 9 * 4; };
                                    if (t == 6)
                                        CurrentBrush = 1;
                                    if (t == 7)
                                        CurrentBrush = 2;
                                    if (t == 8)
                                        CurrentBrush = 3;
                                    if (t == 9)
                                        CurrentBrush = 7;
                                    if (t == 10)
                                        CurrentBrush = 8;
                                    if (t == 11)
                                        CurrentBrush = 9;
                                    if (t == 12)
                                        CurrentBrush = 10;
                                    if (t == 13)
                                        CurrentBrush = 11;
                                    if (t == 14)
                                        CurrentBrush = 12;
                                    if ( t == 15)
                                        CurrentBrush = 13;
                                    if (t == 16 )
                                        CurrentBrush = 14;
                                    if (t == 17)
                                        CurrentBrush = 15;
                                    // Restores the snapshot: Data[10] is drawn and captured into
                                    // Data[0], bringing the page back to how it was before the
                                    // latest stroke or shape began.
                                    if (t == 18 )
                                    {
                                        VsGraph.VsRawToBuffer(Data[10]);
                                        VsGraph.VsCaptureBuffer(Data[0]);
                                    }
                                    if (t == 19)
                                    {
                                        CurrentColor = 6;
                                    }

                                }
                                t = 20;
                            }
                            else
                            {
                                toolover = false;
                            }
                        }
                    }



                    // The calculator is tested only while it is shown. Its four places must match
                    // the switch in Show_Layers, or taps and drawing would disagree.
                    if (show_calculator == 1)
                    {
                        switch (show_calculator_pos)
                        {
                            case 0:
                                x3 = 120;
                                y3 = 38;
                                break;
                            case 1:
                                x3 = 120;
                                y3 = 132 - squared_y;
                                break;
                            case 2:
                                x3 = 0;
                                y3 = 132 - squared_y;
                                break;
                            case 3:
                                x3 = 0;
                                y3 = 38;
                                break;

                        }
                        x1 = x3 + 3;
                        y1 = y3 + 6;
                        x2 = x3 + 113;
                        y2 = y3 + 143;
                        if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                        {
                            // overCalculator makes line and circleSym8 return at once, so strokes
                            // and shapes are not painted under the calculator. It is cleared at
                            // the end of the frame.
                            overCalculator = 1;
                        }
                        // A release while the stylus was not already over the calculator sets
                        // CalculatorTouch to -2, which masks every key in the loop below.
                        if (mousemove == false)
                        {
                            mxz = mx;
                            myz = my;
                            CalculatorTouch = -1;
                            if (mouseoff == true && CalcTouchOver == false)
                            {
                                mx = (-1);
                                my = (-1);
                                CalculatorTouch = -2;
                            }
                            if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                            {

                                CalcTouchOver = true;
                                overCalculator = 1;

                            }
                            else
                            {

                                CalcTouchOver = false;
                            }
                            mx = mxz;
                            my = myz;
                        }





                        // Tests the 21 key squares without stopping at a hit; a release over a key
                        // runs it. CalculatorTouch keeps the hovered key for the highlight.
                        for (t = 0; t < 21; t++)
                        {
                            x1 = x3 + cx1[t];
                            y1 = y3 + cy1[t];
                            x2 = x3 + cx1[t] + 20;
                            y2 = y3 + cy1[t] + 20;
                            if (mousemove == false)
                            {
                                mxz = mx;
                                myz = my;

                                if (CalculatorTouch == -2)
                                {
                                    mx = (-1);
                                    my = (-1);
                                }

                                //
                                if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                                {

                                    CalculatorTouch = t;
                                    if (mouseoff == true)
                                    {

                                        //
                                        if (t < 10)
                                        {
                                            // A digit starts a fresh entry after a result or an
                                            // operator (CalcFlagN 1), replaces a lone 0 and clears
                                            // the error text; otherwise it is appended. The error
                                            // check on the next line is a separate statement and
                                            // runs on every digit. Example: 0, 4, 2 shows "42".
                                            if (CalcFlagN == 1)
                                            {
                                                CalculatorString = ""; CalcFlagN = 0; CalcFlagPoint = 0;
                                            }
                                            if (CalculatorString == "0")
                                                CalculatorString = ""; if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = ""; }
                                            CalculatorString = CalculatorString + Convert.ToString(t);
                                        }
                                        // Adds a point only if the entry has none; an empty entry
                                        // becomes "0.". Example: after a result of 2.5, the point
                                        // starts a fresh "0.".
                                        if (t == 10)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = ""; }
                                            Calculator_CheckPoint(CalculatorString);

                                            if (CalcFlagN == 1)
                                            {
                                                CalculatorString = ""; CalcFlagN = 0; CalcFlagPoint = 0;
                                            }
                                            if (CalcFlagPoint == 0)
                                            {
                                                if (CalculatorString == "")
                                                    CalculatorString = CalculatorString + "0.";
                                                else
                                                    CalculatorString = CalculatorString + ".";
                                            }

                                        }
                                        // Operator keys first finish a pending operation when a
                                        // second number was typed, so 2 + 3 + shows 5; the shown
                                        // value then becomes the operand. Two operators in a row
                                        // only swap the pending one, since CalcFlagN is already 1.
                                        if (t == 12)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            if ((CalcFlag > 0) && (CalcFlagN == 0))
                                                Calculator_Result();
                                            CalculatorOperand = CalculatorString;
                                            CalcFlagN = 1;
                                            CalcFlag = 1;
                                        }
                                        if (t == 18)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            if ((CalcFlag > 0) && (CalcFlagN == 0))
                                                Calculator_Result();
                                            CalculatorOperand = CalculatorString;
                                            CalcFlagN = 1;
                                            CalcFlag = 2;
                                        }
                                        if (t == 14)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            // Divide with a shown value of 0 puts up the error
                                            // text instead of storing the operator. Example: 0
                                            // then ÷ shows ".......".
                                            if (Convert.ToDouble(CalculatorString, nfi) == 0)
                                            {
                                                CalculatorString = ".......";
                                            }
                                            else
                                            {
                                                if ((CalcFlag > 0) && (CalcFlagN == 0))
                                                    Calculator_Result();
                                                CalculatorOperand = CalculatorString;
                                                CalcFlagN = 1;
                                                CalcFlag = 3;
                                            }
                                        }
                                        if (t == 15)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            // Backspace removes one character; removing the last
                                            // digit shows "0".
                                            if (CalculatorString.Length - 1 > -1)
                                            {
                                                // Example: a result "-5" becomes "-" and then "0" by
                                                // the check below.
                                                CalculatorString = CalculatorString.Remove(CalculatorString.Length - 1, 1);
                                            }
                                            if (CalculatorString == "" || CalculatorString == "-")
                                            {
                                                CalculatorString = "0";
                                            }
                                        }
                                        if (t == 16)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            if ((CalcFlag > 0) && (CalcFlagN == 0))
                                                Calculator_Result();
                                            CalculatorOperand = CalculatorString;
                                            CalcFlagN = 1;
                                            CalcFlag = 4;
                                        }
                                        // Runs the pending operation. With none pending, CalcFlag
                                        // is 0 and the entry stays as it is.
                                        if (t == 13)
                                        {
                                            Calculator_Result();
                                        }
                                        if (t == 17)
                                        {
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            // Percent gives operand × entry / 100 and keeps the
                                            // pending operator. Example: 200 + 10 % shows 20, and
                                            // = then gives 220.
                                            CalculatorResult = Convert.ToDouble(CalculatorOperand, nfi) * (Convert.ToDouble(CalculatorString, nfi) / 100);
                                            CalculatorString = CalculatorResult.ToString(CalcFormat, nfi);
                                            CalcFlagN = 1;

                                        }
                                        if (t == 19)
                                        {
                                            if (CalculatorString == ".......") {CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0";}
                                            // Negates the shown value and leaves CalcFlagN as it
                                            // is. Example: "5" becomes "-5", and a following 3
                                            // makes it "-53".
                                            CalculatorResult = Convert.ToDouble(CalculatorString, nfi);
                                            CalculatorString = (-CalculatorResult).ToString(CalcFormat, nfi);

                                        }
                                        if (t == 20)
                                        {
                                            // Clears entry, operand and pending operator;
                                            // CalcFlagN 1 makes the next digit start fresh.
                                            if (CalculatorString == ".......") { CalcFlagN = 0; CalcFlag = 0; CalcFlagPoint = 0; CalculatorString = "0"; }
                                            CalculatorString = "0";
                                            CalculatorOperand = "0";
                                            CalcFlag = 0;
                                            CalcFlagN = 1;
                                        }
                                    }
                                    //
                                    //
                                    mx = mxz;
                                    my = myz;
                                }
                                mx = mxz;
                                my = myz;
                            }
                        }
                        



                        // The close box at the calculator's top right hides it and steps its place
                        // back one. The next opening steps forward again, so the calculator
                        // reappears where it was.
                        x1 = x3 + 103;
                        y1 = y3 + 3;
                        x2 = x3 + 114;
                        y2 = y3 + 15;
                        if (mousemove == false)
                        {
                            mxz = mx;
                            myz = my;
                            if (mx >= x1 && mx <= x2 && my >= y1 && my <= y2)
                            {
                                if (mouseoff == true)
                                {
                                    show_calculator = 0; CalcTouchOver = false;
                                    if (show_calculator_pos == 0)
                                        show_calculator_pos = 3;
                                    else
                                        if (show_calculator_pos == 1)
                                        show_calculator_pos = 0;
                                    else
                                            if (show_calculator_pos == 2)
                                        show_calculator_pos = 1;
                                    else
                                        if (show_calculator_pos == 3)
                                        show_calculator_pos = 2;
                                }
                            }
                            mx = mxz;
                            my = myz;
                        }
                    }

                    // mousestop counts press frames only outside the restore button, so pressing
                    // that button does not take a new snapshot.
                    x1 = tx1[18];
                    y1 = ty1[18];
                    x2 = tx2[18];
                    y2 = ty2[18];
                    if ((mx < x1) || (mx > x2) || (my < y1) || (my > y2))
                    {
                        if (mouseb == true)
                            mousestop = mousestop + 1;
                        if (mouseb == false)
                            mousestop = 0;
                    }
                    // On the first frame of a press, the previous point jumps to the touch point,
                    // so the first segment has no length.
                    if (mousedown == true)
                    {
                        mx2 = mx;
                        my2 = my;
                    }
                    //
                    if (mouseb == true)
                    {

                        // Painting happens only while none of these buttons is hovered; line and
                        // circleSym8 also return while the stylus is over the calculator. Any
                        // press that reaches here marks the page changed.
                        if ((menuover == false) & (exitover == false) & (nextover == false) & (prevover == false) & (dropover == false) & (toolover == false))
                        {
                            SaveChange = 1;

                            // Freehand tools draw from the previous point to the current one.
                            // While the stylus rests on one spot, a dot is stamped for at most two
                            // frames. On the first frame of a press, the page is first saved into
                            // Data[10] for the restore button.
                            if (CurrentBrush < 10)
                            {
                                //
                                if (mx == mx2 && my == my2)
                                {
                                    if (mousestop == 1)
                                        VsGraph.VsCaptureBuffer(Data[10]);
                                    if (onetime < 2)
                                        line(mx, my, mx2, my2, 0);
                                    onetime = onetime + 1;
                                }
                                else
                                {
                                    line(mx, my, mx2, my2, 0);
                                    onetime = 0;
                                }

                            }
                            // Shape tools redraw from the snapshot each frame. On the first frame
                            // the page is captured into Data[10] and the touch point becomes the
                            // anchor. Each frame Data[10] is drawn again before the shape, so only
                            // the latest shape remains on screen.
                            if (CurrentBrush == 10)
                            {
                                if (mousestop == 1)
                                {
                                    VsGraph.VsCaptureBuffer(Data[10]);
                                    smx = mx;
                                    smy = my;
                                   
                                }
                                VsGraph.VsRawToBuffer(Data[10]);
                                
                                line(smx, smy, mx, my, 0);
                            }
                            if (CurrentBrush == 11)
                            {
                                if (mousestop == 1)
                                {
                                    VsGraph.VsCaptureBuffer(Data[10]);
                                    smx = mx;
                                    smy = my;
                                
                                }
                                VsGraph.VsRawToBuffer(Data[10]);
                                // The radius is smx - mx, the horizontal distance only. Example:
                                // anchor at x 100 and stylus at x 70 give radius 30, however far
                                // the stylus moves vertically.
                                circleSym8(smx, smy, smx - mx);
                            }
                            if (CurrentBrush == 12)
                            {
                                if (mousestop == 1)
                                {
                                    VsGraph.VsCaptureBuffer(Data[10]);
                                    smx = mx;
                                    smy = my;
                                  
                                }
                                VsGraph.VsRawToBuffer(Data[10]);
                                // Four lines between the anchor and the stylus corners form the
                                // rectangle outline.
                                line(smx, smy, smx, my, 0);
                                line(smx, smy, mx, smy, 0);
                                line(smx, my, mx, my, 0);
                                line(mx, smy, mx, my, 0);
                            }
                            if (CurrentBrush == 13)
                            {
                                if (mousestop == 1)
                                {
                                    VsGraph.VsCaptureBuffer(Data[10]);
                                    smx = mx;
                                    smy = my;
                                  
                                }
                                VsGraph.VsRawToBuffer(Data[10]);
                                line(smx, smy, mx, my, 0);
                            }
                            if (CurrentBrush == 14)
                            {
                                if (mousestop == 1)
                                {
                                    VsGraph.VsCaptureBuffer(Data[10]);
                                    smx = mx;
                                    smy = my;
                                   
                                }
                                VsGraph.VsRawToBuffer(Data[10]);
                                line(smx, smy, smx, my, 0);
                                line(smx, smy, mx, smy, 0);
                                line(smx, my, mx, my, 0);
                                line(mx, smy, mx, my, 0);
                                line(mx, my, mx, my, 0);
                            }
                            // The eraser follows the freehand rules, each stamp repainting a 17 by
                            // 17 square from Data[1].
                            if (CurrentBrush == 15)
                            {
                                //
                                if (mx == mx2 && my == my2)
                                {
                                    if (mousestop == 1)
                                        VsGraph.VsCaptureBuffer(Data[10]);
                                    if (onetime < 2)
                                        line(mx, my, mx2, my2, 0);
                                    onetime = onetime + 1;
                                }
                                else
                                {
                                    line(mx, my, mx2, my2, 0);
                                    onetime = 0;
                                }
                            }
                        }

                        // The screen is captured into Data[0] on every frame the stylus is down,
                        // before Show_Layers draws bars and buttons, so the saved page holds the
                        // strokes but no interface. The previous point then moves to the current
                        // one.
                        VsGraph.VsCaptureBuffer(Data[0]);
                        mx2 = mx;
                        my2 = my;
                    }
                    overCalculator = 0;
                }
            // Every frame passes here, including after the goto from the colour pickup.
            endOfFrame:
                if (mousedown == true)
                {
                    mx2 = mx;
                    my2 = my;
                }
                // The rest counter rearms when the stylus lifts.
                if (mouseb == false)
                {
                    onetime = 0;
                }
                if (mouseoff == true)
                {
                    mousemove = false;
                }
                // The press marker lasts one frame.
                mousedown = false;
                Affichage_Stylet();
                // With the stylus up, hover flags clear and the touch point moves to 0, 0.
                if (mouseb == false)
                {
                    exitover = false;
                    prevover = false;
                    nextover = false;
                    dropover = false;
                    mousemove = false;
                    mx = 0;
                    my = 0;
                }
                Show_Layers();
                // Read after the layers are drawn, so picking over the colour panel returns the
                // panel's colour under the stylus. The next frame's pickup uses this value.
                Always_pickup_color = VsGraph.VsGetPixel(mx, my);
                // From the second frame on, each frame begins with VsBeginBufferToScreen and ends
                // with Show_Screen.
                if (draw > 0)
                    Show_Screen();
                draw = draw + 1;
                if (draw == 5)
                    draw = draw - 1;
                
            }
            // After exit, the page is saved to its file and info.vsd is written; then the loaded
            // images are freed.
            SetPageFile(xnpage[CurrentPage]);
            SavePage();
            SaveDataInfo();
            for (t = 0; t < 19; t++)
            {
                VsGraph.VsFreeData(Data[t]);
            }
            for (t = 20; t < 42; t++)
            {
                VsGraph.VsFreeData(Data[t]);
            }
            for (t = 0; t <= 12; t++)
            {
                VsGraph.VsFreeData(Fonts[t]);
            }
            for (t = 1; t < 10; t++)
            {
                VsGraph.VsFreeData(Brush[t]);
            }

        }

        //
        //
        // Zoom function
        //
        //
        private void ZoomApparition()
        {

        }


        /// <summary>
        /// Applies CalcFlag to CalculatorOperand and the entry, shows the result, and clears
        /// CalcFlag in every case. Division by 0 shows "......." and clears the pending state
        /// instead. Example: operand "7", entry "2", CalcFlag 3 gives "3.5".
        /// </summary>
        private void Calculator_Result()
        {
            // The error text is turned back into 0 before any operation reads it.
            if (CalculatorString == ".......") {CalcFlagN = 0; CalcFlag = 0; CalculatorString = "0";}
            switch (CalcFlag)
            {
                case 1:
                    CalculatorResult = Convert.ToDouble(CalculatorOperand, nfi) + Convert.ToDouble(CalculatorString, nfi);
                    CalculatorString = CalculatorResult.ToString(CalcFormat, nfi);
                    CalcFlagN = 1;
                    break;
                case 2:
                    CalculatorResult = Convert.ToDouble(CalculatorOperand, nfi) - Convert.ToDouble(CalculatorString, nfi);
                    CalculatorString = CalculatorResult.ToString(CalcFormat, nfi);
                    CalcFlagN = 1;
                    break;
                case 3:
                    if (Convert.ToDouble(CalculatorString, nfi) == 0)
                    {
                        CalculatorString = ".......";
                        CalcFlagN = 0; CalcFlag = 0;
                    }
                    else
                    {
                        CalculatorResult = Convert.ToDouble(CalculatorOperand, nfi) / Convert.ToDouble(CalculatorString, nfi);
                        CalculatorString = CalculatorResult.ToString(CalcFormat, nfi);
                        CalcFlagN = 1;
                    }
                    break;
                case 4:
                    CalculatorResult = Convert.ToDouble(CalculatorOperand, nfi) * Convert.ToDouble(CalculatorString, nfi);
                    CalculatorString = CalculatorResult.ToString(CalcFormat, nfi);
                    CalcFlagN = 1;
                    break;
                case 5:
                    break;
            }

            CalcFlag = 0;
        }
        //
        //
        // Show layers function
        //
        //
        private void Show_Layers()
        {
            
            // Draws the interface over the page in a fixed order: bottom buttons, top layer
            // Data[6], the calculator, the delete and calculator buttons, and the colour panel
            // with its swatch. Then come layer Data[7], the key highlight, the colour and tool
            // markers, page numbers, battery warning, hover highlights and the clock. Later layers
            // cover earlier ones.
            int yp = 0;


            //
            VsGraph.VsSpriteAlphaChannel(Data[3], 0, 276 - squared_y);
            VsGraph.VsSpriteAlphaChannel(Data[4], 240 - 40, 276 - squared_y);
            VsGraph.VsSpriteAlphaChannel(Data[5], 90, 296 - squared_y);

            VsGraph.VsSpriteAlphaChannel(Data[6], 0, 0);

          
            // Shown only while show_calculator is 1; its display draws CalculatorString
            // right-aligned 103 pixels in.
            if (show_calculator == 1)
            {
                switch (show_calculator_pos)
                {
                    case 0:
                        x1 = 120;
                        y1 = 38;
                        break;
                    case 1:
                        x1 = 120;
                        y1 = 132 - squared_y;
                        break;
                    case 2:
                        x1 = 0;
                        y1 = 132 - squared_y;
                        break;
                    case 3:
                        x1 = 0;
                        y1 = 38;
                        break;
                }
                VsGraph.VsSpriteAlphaChannel(Data[13], x1, y1);
                Show_Numbers_Calc(CalculatorString, x1 + 103, y1 + 20);
            }



            

            //
            
            VsGraph.VsSpriteAlphaChannel(Data[18], 52, 290 - squared_y); //del
            VsGraph.VsSpriteAlphaChannel(Data[15], 152, 288 - squared_y); //calc
            VsGraph.VsSpriteAlphaChannel(Data[17], 7, 21 - ColorScroll);
            //
            //
            switch (CurrentColor)
            {
                // Fixed colour values for palette entries 1 to 5; 0 leaves the sprites untinted in
                // line, and 6 takes the picked colour.
                case 0:
                    Current_color = 0;
                    break;
                case 1:
                    Current_color = 2271;
                    break;
                case 2:
                    Current_color = 65535;
                    break;
                case 3:
                    Current_color = 63488;
                    break;
                case 4:
                    Current_color = 1632;
                    break;
                case 5:
                    Current_color = 64833;
                    break;
                case 6:
                    Current_color = Pickup_color;
                    break;

            }
            // Paints a 10 by 5 swatch of Pickup_color at x 31 to 40, y 129 to 133 on the colour
            // panel, moving with it.
            for (int b = 1; b < (10 + 1); b++)
            {
                VsGraph.VsPutPixel(30 + b, 129 - ColorScroll, Pickup_color);
            }
            for (int b = 1; b < (10 + 1); b++)
            {
                VsGraph.VsPutPixel(30 + b, 130 - ColorScroll, Pickup_color);
            }
            for (int b = 1; b < (10 + 1); b++)
            {
                VsGraph.VsPutPixel(30 + b, 131 - ColorScroll, Pickup_color);
            }
            for (int b = 1; b < (10 + 1); b++)
            {
                VsGraph.VsPutPixel(30 + b, 132 - ColorScroll, Pickup_color);
            }
            for (int b = 1; b < (10 + 1); b++)
            {
                VsGraph.VsPutPixel(30 + b, 133 - ColorScroll, Pickup_color);
            }
            //
            VsGraph.VsSpriteAlphaChannel(Data[7], 0, 0);
            //
            //
            switch (show_calculator_pos)
            {
                // The same four places as in the frame loop, used here for the key highlight.
                case 0:
                    x3 = 120;
                    y3 = 38;
                    break;
                case 1:
                    x3 = 120;
                    y3 = 132 - squared_y;
                    break;
                case 2:
                    x3 = 0;
                    y3 = 132 - squared_y;
                    break;
                case 3:
                    x3 = 0;
                    y3 = 38;
                    break;

            }
            // Highlights the key whose index equals CalculatorTouch; -1 and -2 match none.
            for (int b = 0; b < (20 + 1); b++)
            {
                if (CalculatorTouch == b)
                {
                    VsGraph.VsSpriteAlphaChannel(Data[14], x3 + cx1[b], y3 + cy1[b]);
                }
            }
            // A marker is drawn over the selected colour; colour 6 puts it on the pickup swatch.
            if (CurrentColor == 0)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[0] + 3, ty1[0] - 12);
            if (CurrentColor == 1)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[1] + 2, ty1[1] - 12);
            if (CurrentColor == 2)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[2] + 1, ty1[2] - 12);
            if (CurrentColor == 3)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[3] + 3, ty1[3] - 12);
            if (CurrentColor == 4)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[4] + 2, ty1[4] - 12);
            if (CurrentColor == 5)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[5] + 1, ty1[5] - 12);
            if (CurrentColor == 6)
                VsGraph.VsSpriteAlphaChannel(Data[11], tx1[3] + 5, ty1[3] + 102 - ColorScroll);
            // A marker is drawn over the selected tool; the eraser uses its own image Data[9].
            if (CurrentBrush == 1)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[6] - 2, ty1[6] - 2);
            if (CurrentBrush == 2)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[7] - 2, ty1[7] - 2);
            if (CurrentBrush == 3)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[8] - 2, ty1[8] - 2);
            if (CurrentBrush == 7)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[9] - 2, ty1[9] - 2);
            if (CurrentBrush == 8)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[10] - 2, ty1[10] - 2);
            if (CurrentBrush == 9)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[11] + 1, ty1[11] - 2);
            if (CurrentBrush == 10)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[12] - 2, ty1[12] - 2);
            if (CurrentBrush == 11)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[13] - 2, ty1[13] - 2);
            if (CurrentBrush == 12)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[14] - 2, ty1[14] - 2);
            if (CurrentBrush == 13)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[15] - 2, ty1[15] - 2);
            if (CurrentBrush == 14)
                VsGraph.VsSpriteAlphaChannel(Data[8], tx1[16] - 2, ty1[16] - 2);
            if (CurrentBrush == 15)
                VsGraph.VsSpriteAlphaChannel(Data[9], tx1[17] - 3, ty1[17] - 2);
            
            // Page counter: current page, Fonts[10] between, then total pages.
            Show_Numbers(CurrentPage, 96, 288 - squared_y);
            VsGraph.VsSpriteAlphaChannel(Fonts[10], 111, 288 - squared_y);
            Show_Numbers(TotalPage, 116, 288 - squared_y);
            //
            //
            // Show power
            //
            //
           
            if (Power_Low == 1)
            {
                // Power_Blink advances by the number of thresholds crossed, 1 to 4 per frame. The
                // warning shows while the counter is below 60, and the cycle restarts once it
                // reaches 120, also when a new step passes over it. Example: two thresholds give
                // a 60-frame cycle, shown for 30 frames.
                if (Power_Low_30 == 1)
                    Power_Blink++;
                if (Power_Low_20 == 1)
                    Power_Blink++;
                if (Power_Low_10 == 1)
                    Power_Blink++;
                if (Power_Low_5 == 1)
                    Power_Blink++;
                // The warning shows in the first half of each 120-count cycle.
                if (Power_Blink < 60)
                    VsGraph.VsSpriteAlphaChannel(Data[12], 240 - 90, 274 + 1 - squared_y);
                if (Power_Blink >= 120)
                    Power_Blink = 0;
            }			
            //
            //
            //

            if (exitover == true)
                VsGraph.VsSpriteAlphaLightning(Data[5], 90, 296 - squared_y);
             
            // Hovered buttons are drawn again with VsSpriteAlphaLightning over their normal image.
            if (prevover == true)
                VsGraph.VsSpriteAlphaLightning(Data[3], 0, 276 - squared_y);
             
            if (nextover == true)
                VsGraph.VsSpriteAlphaLightning(Data[4], 240 - 40, 276 - squared_y);
             
            if (dropover == true)
                VsGraph.VsSpriteAlphaLightning(Data[18], 52, 290 - squared_y);
           
            if (calcover == true)
                VsGraph.VsSpriteAlphaLightning(Data[15], 152, 288 - squared_y);
            
            if (calcover == true)
                VsGraph.VsSpriteAlphaLightning(Data[15], 152, 288 - squared_y);
            //
            // Show clock
            //
            Show_Numbers_Time(DateTime.Now.Hour, 191, 23);
            // The clock shows the current hour and minute as two-digit pairs at x 191 and 205.
            Show_Numbers_Time(DateTime.Now.Minute, 205, 23);
        }
        //
        //
        // Zoom function
        //
        //
        private void ZoomDisparition()
        {

        }
        //
        //
        // Timer 1 function
        //
        //
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Every 5 seconds after notepad starts the timer, the battery state is read. Ticks
            // arrive while a loop is inside DoEvents.
            Check_Power();
        }
        //
        //
        // Timer 2 function
        //
        //
        private void timer2_Tick(object sender, System.EventArgs e)
        {
        }
        //
        //
        // Timer 3 function
        //
        //
        private void timer3_Tick(object sender, System.EventArgs e)
        {
            // Once a second, the frame count becomes fps and the count restarts.
            fps = fps_c;
            fps_c = 0;
            //
            //

        }
        void ShowFrame()
        {
            // While the form lacks focus, frames are still built but not sent to the screen.
            if (this.Focused == true)
            {
                VsGraph.VsBufferToScreen();
            }
        }
        //
        //
        // Form load
        //
        //
        private void Form1_Load(object sender, System.EventArgs e)
        {
            //
            this.ControlBox = false;
            // The form drops its title-bar controls and menu and is shown borderless and
            // maximised.
            this.Menu = null;
            //
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormBorderStyle = FormBorderStyle.None;
            //
            //
            chm = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            //
            VsGraph.VsLoadVsd(chm + "alldata.vsd");
            //
            if (soft_Loaded == 0)
            {
                // Initialisation de la VsGraph
                // The whole program runs inside this Load handler. notepad returns only when exit
                // is tapped; the display is then closed and the application ends.
                VsGraph.VsOpenDisplay(this, 1, 120);
                // VsOpenDisplay must come before notepad, which draws only through VsGraph.
                vbuf = VsGraph.GetBuffer();			// Get the GDI display buffer
                //
                VsInput m_Input = new VsInput();		// the hardware keys
                m_Input.RegisterAllHardwareKeys();
                //
                notepad();
                //
            }
          
            // Runs after notepad returns. The display is closed, then Close is queued through
            // BeginInvoke so the form closes once this Load handler has returned.
            VsGraph.VsCloseDisplay();
            BeginInvoke(new MethodInvoker(Close));
            //
            //
        }

    }
}
