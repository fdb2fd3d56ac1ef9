/*
 * Runs a WPF window for viewing an atlas file's maps and moving them block by block. Main builds
 * the window, shows it modally and waits for a console key once it closes. BuildWindow creates a
 * left panel of controls and a scrolling M2UniverseSurface, and wires handlers that share the
 * static Atlas. Loading fills the surface and the list box in Atlas.Maps order, selecting
 * highlights one map, the arrow keys change its X and Y in place, and saving writes Atlas back
 * out. The handlers index surface.Children, lbxMaps and Atlas.Maps with the same number, so the
 * three must stay aligned.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Thickness = System.Windows.Thickness;

#endregion
namespace M2Koordinator
{
    class Program
    {
        public static Window MainWindow = new Window();
        public static Grid Root = new Grid();
        /// <summary>
        /// WPF windows and the file dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Console.WriteLine("Hello World!");

            BuildWindow();

            // ShowDialog blocks until the window closes, so the console prompt below runs only
            // afterwards.
            MainWindow.ShowDialog();

            Console.Write("Press any key to continue . . . ");
            Console.ReadKey(true);
        }

        /// <summary>
        /// Each successful load replaces this as a whole. The handlers read this field when they
        /// run, so they see the latest atlas. Before any load it is empty, so their loops do
        /// nothing.
        /// </summary>
        public static M2Atlasinfo Atlas = new M2Atlasinfo();

        private static void BuildWindow()
        {
            Console.WriteLine("Dis progrum iz froum ZalroTec!1");
            MainWindow.Content = Root;
            var spLeftPanel = new StackPanel
            {
                Width = 300,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            var btnOpenFile = new Button
            {
                Height = 50, Width = 200, Content = "Atlasinfo einlesen",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(15, 15, 0, 0)
            };
            var btnWriteM2Universe = new Button
            {
                Height = 50, Width = 200, Content = "Atlasinfo speichern",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(15, 15, 0, 0),
                Visibility = Visibility.Hidden
            };
            // Snapping to ticks keeps the block size a multiple of 5.12 between 5.12 and 256,
            // starting at 10.24. The surface and every map control are scaled by this value.
            var sdrBlockSize = new Slider
            {
                Width = 256, Minimum = 5.120, Maximum = 256, TickFrequency = 5.120, TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft,
                IsSnapToTickEnabled = true, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Value = 10.240
            };
            var sdrBlockSizeLabel = new Label
            {
                Content = "Visuelle Block Größe: " + sdrBlockSize.Value + " Pixel", Height = 35, Margin = new Thickness(15, 10, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            // Snaps to steps of 5, from 25 to 250 grid cells per side.
            var sdrBlockCount = new Slider
            {
                Width = 256, Minimum = 25, Maximum = 250, TickFrequency = 5, TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft,
                IsSnapToTickEnabled = true, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Value = 50
            };
            var sdrBlockCountLabel = new Label
            {
                Content = "Universum Block Anzahl: " + sdrBlockCount.Value, Height = 35, Margin = new Thickness(15, 10, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lbxMaps = new ListBox
            {
                Height = 200, Margin = new Thickness(15, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top, SelectionMode = SelectionMode.Single
            };
            var lbxMapsLabel = new Label
            {
                Content = "Maps Anzahl: " + Atlas.Maps.Count, Height = 35,
                Margin = new Thickness(15, 30, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lblCurrName = new Label
            {
                Content = "", FontWeight = FontWeights.Bold, FontSize = 14, Foreground = System.Windows.Media.Brushes.Red, Height = 35, Margin = new Thickness(15, 10, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lblCurrX = new Label
            {
                Content = "", Height = 30, Foreground = System.Windows.Media.Brushes.Tomato, FontWeight = FontWeights.Bold, FontSize = 14, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lblCurrY = new Label {
                Content = "", Height = 30, Foreground = System.Windows.Media.Brushes.Tomato, FontWeight = FontWeights.Bold, FontSize = 14, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lblCurrWidth = new Label {
                Content = "", Height = 30, Foreground = System.Windows.Media.Brushes.Gray, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            var lblCurrHeight = new Label
            {
                Content = "", Height = 30, Foreground = System.Windows.Media.Brushes.Gray, Margin = new Thickness(15, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top
            };
            // The 300-pixel left margin matches the panel's width, so both share the one Grid cell
            // side by side.
            var scrollView = new ScrollViewer
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(300, 0, 0, 0),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Visible
            };

            // BlockCount starts at the slider's default. It changes only when that slider moves.
            var surface = new M2UniverseSurface
            {
                BlockCount = (int) sdrBlockCount.Value,
                BlockSize = sdrBlockSize.Value
            };

            // Resizes and repositions the existing map controls instead of rebuilding them,
            // relying on surface.Children[i] belonging to Atlas.Maps[i]. At block size 10.24, a
            // map at X = 3 with width 4 sits at left 30.72 and is 40.96 wide.
            sdrBlockSize.ValueChanged += delegate
            {
                sdrBlockSizeLabel.Content = "Visuelle Block Größe: " + sdrBlockSize.Value + " Pixel";
                surface.BlockSize = sdrBlockSize.Value;

                for (var i = 0; i < Atlas.Maps.Count; i++)
                {
                    var amap = Atlas.Maps[i];
                    var mapControl =
                        (M2AtlasinfoMapControl) surface.Children[i];
                    mapControl.Height = amap.Height*sdrBlockSize.Value;
                    mapControl.Width = amap.Width*sdrBlockSize.Value;
                    Canvas.SetLeft(mapControl, amap.X*sdrBlockSize.Value);
                    Canvas.SetTop(mapControl, amap.Y*sdrBlockSize.Value);
                }
            };
            // Only the grid changes here; map positions depend on block size, not block count.
            sdrBlockCount.ValueChanged += delegate
            {
                sdrBlockCountLabel.Content = "Universum Block Anzahl: " + sdrBlockCount.Value;
                surface.BlockCount = (int) sdrBlockCount.Value;
            };

            // This handler is attached once, not on every load, so a selection runs it once.
            lbxMaps.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
            {
                // SelectedItem is null when the list has no selection, for example after it is
                // cleared for a reload.
                if (lbxMaps.SelectedItem == null) return;
                var item = (ListBoxItem)lbxMaps.SelectedItem;
                // Each item's Tag holds its map and its control, both stored when the file was
                // loaded.
                var tag = (object[])item.Tag;
                var map = (M2AtlasinfoMap)tag[0];
                var mapControl = (M2AtlasinfoMapControl) tag[1];
                // Every control is reset to a transparent background and 0.8 opacity first, so
                // only the new selection ends up red with a cyan border and a shadow. The
                // transparent background lets each control's own color show.
                for (var i = 0; i < Atlas.Maps.Count; i++)
                {
                    (surface.Children[i] as M2AtlasinfoMapControl).Background = System.Windows.Media.Brushes.Transparent;
                    (surface.Children[i] as M2AtlasinfoMapControl).BorderBrush = System.Windows.Media.Brushes.Transparent;
                    (surface.Children[i] as M2AtlasinfoMapControl).Effect = null;
                    (surface.Children[i] as M2AtlasinfoMapControl).Opacity = 0.8;
                }

                mapControl.Background = System.Windows.Media.Brushes.Red;
                mapControl.BorderBrush = System.Windows.Media.Brushes.Cyan;
                mapControl.Effect = new DropShadowEffect();
                mapControl.Opacity = 1;

                // Assigning CurrentMap repaints the surface with this map's row and column bands.
                surface.CurrentMap = map;
                lblCurrName.Content = map.Name;
                // X is shown in blocks, padded to two digits, and in file units. For example, X =
                // 3 shows "X: 03" and 76800.
                lblCurrX.Content = "X: " + map.X.ToString("00") + "     (" + (map.X*25600) + ")";
                lblCurrY.Content = "Y: " + map.Y.ToString("00") + "     (" + (map.Y*25600) + ")";
                lblCurrWidth.Content = "Width: " + map.Width;
                lblCurrHeight.Content = "Height: " + map.Height;
            };

            btnOpenFile.Click += delegate
            {
                // The dialog's result is not checked; a cancelled dialog leaves FileName empty,
                // which ends the handler here.
                var opfdial = new OpenFileDialog {Filter = "Text files (*.txt) | *.txt;"};
                opfdial.ShowDialog();
                if (opfdial.FileName == "" || opfdial.FileName == null) return;
                // An invalid file is reported and leaves the loaded atlas as it was.
                var atlas = new M2Atlasinfo();
                try { atlas.Read(opfdial.FileName); }
                catch (Exception ex) { MessageBox.Show(ex.Message); return; }
                Atlas = atlas;

                // Children and list items are rebuilt in Atlas.Maps order, so index i points to
                // the same map in all three collections.
                surface.Children.Clear();
                lbxMaps.Items.Clear();

                for (var i = 0; i < Atlas.Maps.Count; i++)
                {
                    // Each pass gets its own copy of i, so a control's click selects its own row
                    // rather than the loop variable's final value.
                    int index = i;
                    var map = Atlas.Maps[i];
                    // The color comes from randomColor(i), so the map at a given index gets the
                    // same color on every load.
                    var userCont = new M2AtlasinfoMapControl(map, randomColor(i))
                    {
                        Height = map.Height*sdrBlockSize.Value,
                        Width = map.Width*sdrBlockSize.Value
                    };
                    lbxMaps.Items.Add(new ListBoxItem {Tag = new object[] {map, userCont}, Height = 30, Content = map.Name, HorizontalAlignment = HorizontalAlignment.Stretch});
                    userCont.MouseLeftButtonDown += delegate
                    {
                        lbxMaps.SelectedIndex = index;
                    };
                    surface.Children.Add(userCont);
                    Canvas.SetLeft(userCont, map.X*sdrBlockSize.Value);
                    Canvas.SetTop(userCont, map.Y*sdrBlockSize.Value);
                }
                lbxMapsLabel.Content = "Maps Anzahl: " + Atlas.Maps.Count;

                // Selecting the first row runs the selection handler, which highlights that map
                // and fills the labels.
                lbxMaps.SelectedIndex = 0;
                // Saving becomes available once a file has loaded.
                btnWriteM2Universe.Visibility = Visibility.Visible;
            };
            btnWriteM2Universe.Click += delegate
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Text files (*.txt) | *.txt;",
                    DefaultExt = ".txt"
                };
                saveFileDialog.ShowDialog();
                // Writes the current Atlas, including arrow-key moves, because those change the
                // map objects in Atlas.Maps directly.
                if (saveFileDialog.FileName != null && saveFileDialog.FileName != "")
                    Atlas.Write(saveFileDialog.FileName);
            };
            // PreviewKeyDown runs before the focused control handles the key. Because e.Handled is
            // set for the arrow keys, they move the map and never scroll the list or the scroll
            // viewer.
            MainWindow.PreviewKeyDown += delegate(object sender, KeyEventArgs e)
            {
                // Up and Down change Y, and Left and Right change X. The step is 10 when Shift
                // alone is held and 1 otherwise, so Shift with another modifier moves by 1. X and
                // Y may go below zero or past the grid.
                if (lbxMaps.SelectedIndex != -1)
                {
                    // The list index is used for both Atlas.Maps and surface.Children, relying on
                    // the order set at load.
                    var map = Atlas.Maps[lbxMaps.SelectedIndex];
                    var mapControl =
                        (M2AtlasinfoMapControl) surface.Children[lbxMaps.SelectedIndex];
                    if (e.Key == Key.Up)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift) map.Y -= 10;
                        else map.Y -= 1;
                        Canvas.SetLeft(mapControl, map.X * sdrBlockSize.Value);
                        Canvas.SetTop(mapControl, map.Y * sdrBlockSize.Value);
                    }

                    if (e.Key == Key.Down)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift) map.Y += 10;
                        else map.Y += 1;
                        Canvas.SetLeft(mapControl, map.X * sdrBlockSize.Value);
                        Canvas.SetTop(mapControl, map.Y * sdrBlockSize.Value);
                    }

                    if (e.Key == Key.Left)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift) map.X -= 10;
                        else map.X -= 1;
                        Canvas.SetLeft(mapControl, map.X * sdrBlockSize.Value);
                        Canvas.SetTop(mapControl, map.Y * sdrBlockSize.Value);
                    }

                    if (e.Key == Key.Right)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift) map.X += 10;
                        else map.X += 1;
                        Canvas.SetLeft(mapControl, map.X * sdrBlockSize.Value);
                        Canvas.SetTop(mapControl, map.Y * sdrBlockSize.Value);
                    }

                    // Assigning the same map again still repaints the surface, so its bands follow
                    // the move. The labels refresh on every key press, not only on arrows.
                    surface.CurrentMap = map;
                    lblCurrX.Content = "X: " + map.X.ToString("00") + "     (" + (map.X * 25600) + ")";
                    lblCurrY.Content = "Y: " + map.Y.ToString("00") + "     (" + (map.Y * 25600) + ")";
                    lblCurrWidth.Content = "Width: " + map.Width;
                    lblCurrHeight.Content = "Height: " + map.Height;
                }

                // Only the arrow keys are swallowed, even when no map is selected; other keys
                // reach the focused control.
                if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right) e.Handled = true;
            };

            // The order of adding sets the panel's top-to-bottom layout. The save button comes
            // last and stays hidden until a load.
            spLeftPanel.Children.Add(btnOpenFile);
            spLeftPanel.Children.Add(sdrBlockSizeLabel);
            spLeftPanel.Children.Add(sdrBlockSize);
            spLeftPanel.Children.Add(sdrBlockCountLabel);
            spLeftPanel.Children.Add(sdrBlockCount);
            spLeftPanel.Children.Add(lbxMapsLabel);
            spLeftPanel.Children.Add(lbxMaps);
            spLeftPanel.Children.Add(lblCurrName);
            spLeftPanel.Children.Add(lblCurrX);
            spLeftPanel.Children.Add(lblCurrY);
            spLeftPanel.Children.Add(lblCurrWidth);
            spLeftPanel.Children.Add(lblCurrHeight);
            spLeftPanel.Children.Add(btnWriteM2Universe);

            scrollView.Content = surface;

            Root.Children.Add(spLeftPanel);
            Root.Children.Add(scrollView);
        }

        /// <summary>
        /// Palette for the map controls: 16 entries, with Purple listed twice.
        /// </summary>
        public static Color[] ColorList = new Color[]
        {
            Colors.Blue,
            Colors.Green,
            Colors.Azure,
            Colors.Purple,
            Colors.Yellow,
            Colors.Orange,
            Colors.Orchid,
            Colors.Olive,
            Colors.Salmon,
            Colors.Purple,
            Colors.YellowGreen,
            Colors.Indigo,
            Colors.Thistle,
            Colors.Peru,
            Colors.SkyBlue,
            Colors.Turquoise
        };
        /// <summary>
        /// Seeding Random with the index fixes the choice per index, so the same i always gives the
        /// same palette entry, from 0 to 15. Different indices can share a color.
        /// </summary>
        private static Color randomColor(int i)
        {
            var rand = new System.Random(i);
            int rnd = rand.Next(0, ColorList.Length);
            return ColorList[rnd];
        }
    }
}
