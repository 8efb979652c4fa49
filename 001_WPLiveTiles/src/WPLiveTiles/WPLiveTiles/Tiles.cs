using System;
using Microsoft.Phone.Shell;

namespace WPLiveTiles {
    /**
     * Represents the parameters of the tile you would like to create or update.
     */
    public struct TileData {
        public string Title;
        public string BackTitle;
        public string BackContent;
        public string WideBackContent;
        public Int32? Count;
        public string SmallBackgroundImage;
        public string BackgroundImage;
        public string BackBackgroundImage;
        public string WideBackgroundImage;
        public string WideBackBackgroundImage;
    }

    public class Tiles {
        public static void UpdateMainFlipTile(TileData tileData) {
        }
    }
}
