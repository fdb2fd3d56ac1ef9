/*
 * Reads and writes an atlas list of named map rectangles and draws them with WPF. Read turns each
 * text line into an M2AtlasinfoMap whose X and Y count blocks of 25600 file units, and Write
 * multiplies them back. M2AtlasinfoMapControl paints one map as a colored rectangle that its
 * caller sizes and places. M2UniverseSurface is the Canvas those controls sit on. It draws the
 * block grid and the row and column bands of its CurrentMap, and any change to block size, block
 * count or current map repaints it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using Thickness = System.Windows.Thickness;

namespace M2Koordinator
{
    /// <summary>
    /// Hält Informationen über die Atlaskoordinaten auf dem Server
    /// Einlesen einer Atlasinfo
    /// </summary>
    public class M2Atlasinfo
    {
        /// <summary>
        /// Maps die auf diesem Server geladen sind.
        /// </summary>
        public List<M2AtlasinfoMap> Maps { get; private set; }
        /// <summary>
        /// Instantiate a new Atlasinfo object.
        /// </summary>
        public M2Atlasinfo ()
        {
            Maps = new List<M2AtlasinfoMap>();
        }

        /// <summary>
        /// Read an Atlasinfo.txt file. Loads AtlasMaps into this.Maps.
        /// </summary>
        /// <param name="atlasinfoFile">Path of the Atlasinfo.txt file to read.</param>
        public void Read(string atlasinfoFile)
        {
            if (!File.Exists(atlasinfoFile)) throw new Exception("Die Angegebene Atlasinfo existiert nicht!");
            // Maps is cleared before parsing, so a Read that throws leaves Maps holding only the
            // lines before the bad one.
            Maps.Clear();
            var infoLines = File.ReadAllLines(atlasinfoFile);
            for (var i = 0; i < infoLines.Length; i++)
            {
                try
                {
                    var line = infoLines[i];
                    // Spaces become tabs. Each pass then replaces a run of k tabs with one tab,
                    // with k falling from 50 to 1. A run of n tabs (n up to 50) is first matched
                    // by the n-tab pass, so three spaces between fields end as one tab.
                    line = line.Replace(' ', '\t');
                    var cTabRemove = "";
                    for (int j = 0; j < 50; j++) cTabRemove += "\t";
                    for (int j = 0; j < 50; j++)
                    {
                        line = line.Replace(cTabRemove, "\t");
                        cTabRemove = cTabRemove.Substring(0, cTabRemove.Length - 1);
                    }
                    // Fields are name, X, Y, width and height, and extra fields are ignored. Too
                    // few fields, as on an empty line, throw inside the try and become the
                    // invalid-file message, which ends the whole read.
                    var items = line.Split('\t');
                    var name = items[0];

                    // Dropping the last two digits and dividing by 256 amounts to integer division
                    // by 25600: "51200" gives 512 / 256 = 2. A value of "0" or one shorter than
                    // three characters skips the trim, so "99" gives 0. Y follows the same rule.
                    var x = 0; if (items[1] == "0" || items[1].Length < 3) x = Convert.ToInt32(items[1])/256;
                    else x = (Convert.ToInt32(items[1].Substring(0, items[1].Length - 2))/256);

                    var y = 0; if (items[2] == "0" || items[2].Length < 3) y = Convert.ToInt32(items[2])/256;
                        else y = (Convert.ToInt32(items[2].Substring(0, items[2].Length - 2)) / 256);

                    var width = Convert.ToInt32(items[3]);
                    var height = Convert.ToInt32(items[4]);
                    var map = new M2AtlasinfoMap(x, y, width, height, name);
                    Maps.Add(map);
                }
                catch
                {
                    throw new Exception("Die angegebene Atlasinfo ist ungültig");
                }
            }
        }

        /// <summary>
        /// Write an Atlasinfo.txt file.
        /// </summary>
        /// <param name="atlasinfoFileDestination">Atlasinfo Dateipfad.</param>
        public void Write(string atlasinfoFileDestination)
        {
            var lines = new List<string>();
            for (int i = 0; i < Maps.Count; i++)
            {
                var map = Maps[i];
                // X and Y are scaled back by 25600, so X = 2 is written as 51200, which Read turns
                // back into 2.
                var line = map.Name + '\t' + (map.X*25600) + '\t' + (map.Y*25600) + '\t' + map.Width + '\t' +
                           map.Height;
                lines.Add(line);
            }
            File.WriteAllLines(atlasinfoFileDestination, lines.ToArray());
        }
    }

    public class M2AtlasinfoMapControl : UserControl
    {
        public M2AtlasinfoMap Map { get; private set; }
        public Color Color { get; private set; }

        public M2AtlasinfoMapControl(M2AtlasinfoMap map, Color color)
        {
            Map = map;
            Color = color;
            BorderThickness = new Thickness(2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The template's Background and BorderBrush draw above this fill. A transparent
            // Background lets Color show, and an opaque one hides it.
            drawingContext.DrawRectangle(new SolidColorBrush(Color), null, new Rect(0, 0, ActualWidth, ActualHeight));
            base.OnRender(drawingContext);
        }
    }

    public class M2UniverseSurface : Canvas
    {
        private double _blockSize;
        private int _blockCount;
        private M2AtlasinfoMap _currMap;

        /// <summary>
        /// Each setter calls InvalidateVisual, so the grid redraws at once, even when the same
        /// value is assigned again.
        /// </summary>
        public double BlockSize
        {
            get { return _blockSize; }
            set
            {
                _blockSize = value;
                InvalidateVisual();
            }
        }

        public int BlockCount
        {
            get { return _blockCount; }
            set
            {
                _blockCount = value;
                InvalidateVisual();
            }
        }

        public M2AtlasinfoMap CurrentMap
        {
            get { return _currMap; }
            set
            {
                _currMap = value;
                InvalidateVisual();
            }
        }

        public M2UniverseSurface()
        {
            _blockCount = 50;
            _blockSize = 5.12;
            SnapsToDevicePixels = false;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var cPen = new Pen(System.Windows.Media.Brushes.Black, 1);
            cPen.Freeze();

            // The canvas sizes itself to the grid, for example 10.24 times 50 = 512 pixels a side,
            // which gives the ScrollViewer holding it its scroll extent.
            Height = (_blockSize*_blockCount);
            Width = (_blockSize*_blockCount);

            double offset = 0;
            // When grid line i equals the map's Y (or X), a band map.Height (or map.Width) blocks
            // thick starts there. With Y = 3, height 4 and block size 10, the band covers 30 to 70
            // pixels. A map outside 0..blockCount gets no band.
            for (int i = 0; i < _blockCount+1; i++)
            {
                if(_currMap != null) 
                    if (i == _currMap.Y) dc.DrawRectangle(System.Windows.Media.Brushes.SlateGray, null, new Rect(0, offset, ActualWidth, (_currMap.Height*_blockSize)));
                if (_currMap != null)
                    if (i == _currMap.X) dc.DrawRectangle(System.Windows.Media.Brushes.SlateGray, null, new Rect(offset, 0, (_currMap.Width*_blockSize), ActualHeight));
                offset += _blockSize;
            }

            offset = 0;
            // Lines come after the bands so they stay visible on top of them, and blockCount + 1
            // lines close the last row and column.
            for (int i = 0; i < _blockCount+1; i++)
            {
                dc.DrawLine(cPen, new Point(0, offset), new Point(ActualWidth, offset));
                dc.DrawLine(cPen, new Point(offset, 0), new Point(offset, ActualHeight));
                offset += _blockSize;
            }
        }
    }
}
