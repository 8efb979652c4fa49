// Stand-in for the Windows Phone shell tile API (Microsoft.Phone.Shell, not available): the app's main tile keeps
// the tile data it is given.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class FlipTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public string WideBackContent { get; set; }
        public int? Count { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public Uri WideBackgroundImage { get; set; }
        public Uri WideBackBackgroundImage { get; set; }
    }

    public class ShellTile
    {
        static readonly List<ShellTile> activeTiles = new List<ShellTile> { new ShellTile() };

        /// <summary>The app's tiles; the first is the main tile.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return activeTiles; }
        }

        /// <summary>The tile data last given to Update.</summary>
        public ShellTileData Data { get; private set; }

        ShellTile()
        {
        }

        public void Update(ShellTileData data)
        {
            Data = data;
        }
    }
}
