/*
 * Checks with xUnit that M2Atlasinfo reads map lines separated by tabs or spaces into grid-block
 * positions, writes them back in file units, and rejects a missing file or a non-numeric field.
 * Each test gets its own temporary directory, created in the constructor and removed with its
 * contents in Dispose, so the files never collide.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace M2Koordinator.Tests
{
    public class M2AtlasinfoTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public M2AtlasinfoTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteFile(params string[] lines)
        {
            // Every call writes the same file name, so a second call in one test replaces the
            // first file.
            var path = Path.Combine(_dir, "atlasinfo.txt");
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ReadGivesMapsInFileOrderWithTabsSpacesAndMixedRuns()
        {
            var atlas = new M2Atlasinfo();
            atlas.Read(WriteFile(
                "map_a1\t76800\t0\t4\t5",
                "map_b1   0      230400  6 7",
                "map_c1 \t \t512000\t  \t1280000 \t8\t9",
                "map_d1\t50\t99\t1\t2"));

            Assert.Equal(new[] { "map_a1", "map_b1", "map_c1", "map_d1" }, atlas.Maps.Select(m => m.Name));
            // X is the file value divided by 25600: 76800 gives 3 and 512000 gives 20, while 50
            // gives 0, so values below one block truncate.
            Assert.Equal(new[] { 3, 0, 20, 0 }, atlas.Maps.Select(m => m.X));
            Assert.Equal(new[] { 0, 9, 50, 0 }, atlas.Maps.Select(m => m.Y));
            Assert.Equal(new[] { 4, 6, 8, 1 }, atlas.Maps.Select(m => m.Width));
            Assert.Equal(new[] { 5, 7, 9, 2 }, atlas.Maps.Select(m => m.Height));
        }

        [Fact]
        public void WriteAfterMoveStoresFileUnitsAndReadsBack()
        {
            var path = WriteFile("map_a\t0\t0\t2\t3", "map_b\t25600\t51200\t4\t5");
            var atlas = new M2Atlasinfo();
            atlas.Read(path);
            // As the arrow keys do: Right with Shift, then Up.
            atlas.Maps[1].X += 10;
            atlas.Maps[1].Y -= 1;
            atlas.Write(path);

            // map_b starts at X 1 and Y 2. The move makes them 11 and 1, which are written as 11 ×
            // 25600 = 281600 and 25600.
            Assert.Equal("map_b\t281600\t25600\t4\t5", File.ReadAllLines(path)[1]);
            var again = new M2Atlasinfo();
            again.Read(path);
            Assert.Equal(11, again.Maps[1].X);
            Assert.Equal(1, again.Maps[1].Y);
            Assert.Equal(0, again.Maps[0].X);
        }

        [Fact]
        public void ReadThrowsOnMissingFileAndOnFieldThatIsNoNumber()
        {
            var atlas = new M2Atlasinfo();
            // Assert.Throws matches the exact type, so Read must throw plain Exception here.
            var missing = Assert.Throws<Exception>(() => atlas.Read(Path.Combine(_dir, "fehlt.txt")));
            Assert.Equal("Die Angegebene Atlasinfo existiert nicht!", missing.Message);

            var invalid = Assert.Throws<Exception>(() => atlas.Read(WriteFile("map_a\t0\t0\t2\t3", "map_b\t25600\tabc\t4\t5")));
            Assert.Equal("Die angegebene Atlasinfo ist ungültig", invalid.Message);
        }
    }
}
