namespace M2Koordinator
{
    /// <summary>
    /// Eine Map aus der Atlasinfo: Name, Position in Grid-Blöcken, Breite und Höhe.
    /// </summary>
    public class M2AtlasinfoMap
    {
        /// <summary>
        /// Position in grid blocks (file units / 25600).
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Instantiate a new AtlasinfoMap object.
        /// </summary>
        public M2AtlasinfoMap(int x, int y, int width, int height, string name)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Name = name;
        }
    }
}
