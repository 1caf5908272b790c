/*
 * Shows a 14 by 12 grid of touch cells and turns finger movement over them into notes on a shared
 * Synth. Entering a cell brightens it, records its column and row in x and y, and starts a
 * background worker that calls PlaySound with a pitch from the column and a second value from the
 * row; leaving a cell fades it back. Ending a manipulation on the grid or unloading the page calls
 * DoRelease, and loading the page reapplies App.currentSetting. The x and y fields are written on
 * the UI thread and read by the worker when it runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Wobbulator;

namespace Wobbulator
{
    public partial class MainPage : PhoneApplicationPage
    {
        private int GRID_X = 14;
        private int GRID_Y = 12;
        /// <summary>
        /// Grid area in pixels; with 14 columns and 12 rows each cell is 52 by 40.
        /// </summary>
        private int PHONE_WIDTH = 728;
        private int PHONE_HEIGHT = 480;
        private System.Windows.Media.Color CELL_OFFCOLOR = System.Windows.Media.Color.FromArgb(128, 0, 255, 0);
        private System.Windows.Media.Color CELL_ONCOLOR = System.Windows.Media.Color.FromArgb(255, 0, 255, 0);
        private System.Windows.Media.Color CELL_BORDERCOLOR = System.Windows.Media.Color.FromArgb(128, 255, 255, 255);
        /// <summary>
        /// Static, so every MainPage construction replaces the one shared instance.
        /// </summary>
        static public Synth synth;
        private Rectangle[,] gridRects;
        private Storyboard myStoryboard;
        BackgroundWorker bw;
        private int x;
        private int y;
        private int cellWidth;
        private int cellHeight;
        private double FADE_IN_DURATION = 0.5;
        private double FADE_OUT_DURATION = 1.5;
        /// <summary>
        /// Each column raises the pitch by this ratio; twelve steps multiply it by about 2.
        /// </summary>
        private float increment = 1.059463f;
        private float baseFreq = 8.1758f;

        public MainPage()
        {
            InitializeComponent();
            cellWidth = PHONE_WIDTH / GRID_X;
            cellHeight = PHONE_HEIGHT / GRID_Y;
            synth = new Synth();
            synth.ApplySettings(App.currentSetting);
            myStoryboard = new Storyboard();
            DrawGrid();
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
        }
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Column 0 gives 8.1758 and column 13 about 17.32; row 0 gives a second argument of 1
            // and row 11 about 8.33.
            synth.PlaySound(baseFreq * (float)Math.Pow(increment, x), (y / 1.5f)+1f);
        }

        private void DrawGrid()
        {
            gridRects = new Rectangle[GRID_X, GRID_Y];
            for (int xx = 0; xx < GRID_X; xx++)
            {
                for (int yy = 0; yy < GRID_Y; yy++)
                {
                    // Each cell starts at opacity 0.5, the resting level the fade animations
                    // return to.
                    Rectangle rect = new Rectangle()
                    {
                        Width = cellWidth,
                        Height = cellHeight,
                        Fill = new SolidColorBrush(CELL_ONCOLOR),
                        Opacity = 0.5,
                        Stroke = new SolidColorBrush(CELL_BORDERCOLOR),
                        Name = "Cell_" + xx + "_" + yy,
                    };
                    rect.MouseEnter += new MouseEventHandler(cell_MouseEnter);
                    rect.MouseLeave += new MouseEventHandler(cell_MouseLeave);
                    Canvas.SetLeft(rect, xx * cellWidth);
                    Canvas.SetTop(rect, yy * cellHeight);
                    gridRects[xx, yy] = rect;
                    synthGrid.Children.Add(rect);
                }
            }
            // Release is tied to the whole grid's manipulation ending, not to leaving one cell, so
            // sliding from cell to cell does not call DoRelease.
            synthGrid.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(synthGrid_ManipulationCompleted);
        }



        void cell_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle cell = sender as Rectangle;
            fadeOutCell(cell);
        }

        void synthGrid_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            synth.DoRelease();
        }


        private void synthGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void cell_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle cell = sender as Rectangle;
            fadeInCell(cell);
            // GetLeft is cast to int before dividing, so a cell at left 104 gives column 104 / 52
            // = 2.
            x = (int)Canvas.GetLeft(cell) / cellWidth;
            y = (int)Canvas.GetTop(cell) / cellHeight;
            // While the worker is still inside PlaySound, entering further cells updates x, y and
            // the highlight but starts no new call.
            if (!bw.IsBusy)
            {
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Each fade builds its own storyboard on the cell's Opacity; fade-out starts from 1
        /// explicitly, so leaving during a fade-in jumps the cell to full brightness first.
        /// </summary>
        private void fadeInCell(Rectangle cell)
        {
            Storyboard fadeGridIn = new Storyboard();
            DoubleAnimation GridFrameAnimation = new DoubleAnimation();
            GridFrameAnimation.Duration = TimeSpan.FromSeconds(FADE_IN_DURATION);
            GridFrameAnimation.From = 0.5;
            GridFrameAnimation.To = 1;
            fadeGridIn.Children.Add(GridFrameAnimation);
            Storyboard.SetTarget(GridFrameAnimation, cell);
            Storyboard.SetTargetProperty(GridFrameAnimation, new PropertyPath(Canvas.OpacityProperty));
            fadeGridIn.Begin();
        }
        private void fadeOutCell(Rectangle cell)
        {
            Storyboard fadeGridOut = new Storyboard();
            DoubleAnimation GridFrameAnimation = new DoubleAnimation();
            GridFrameAnimation.Duration = TimeSpan.FromSeconds(FADE_OUT_DURATION);
            GridFrameAnimation.From = 1;
            GridFrameAnimation.To = 0.5;
            fadeGridOut.Children.Add(GridFrameAnimation);
            Storyboard.SetTarget(GridFrameAnimation, cell);
            Storyboard.SetTargetProperty(GridFrameAnimation, new PropertyPath(Canvas.OpacityProperty));
            fadeGridOut.Begin();
        }

        private void cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ContentPanel_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void ContentPanel_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/PanoramaPage1.xaml", UriKind.Relative));
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading calls DoRelease just as ending a touch does.
            synth.DoRelease();
        }

        private void PhoneApplicationPage_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs on every load, so the synth picks up whatever App.currentSetting holds at that
        /// point.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            synth.ApplySettings(App.currentSetting);
        }
    }
}
