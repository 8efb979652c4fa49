/*
 * Copies a plain-string tile description into the platform's FlipTileData and applies it to the
 * first entry of ShellTile.ActiveTiles, turning each image path into a Uri along the way.
 */
using System;
using System.Linq;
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
        /// <summary>
        /// Nullable so a caller can leave the count unset; it is passed to FlipTileData.Count
        /// unchanged.
        /// </summary>
        public Int32? Count;
        public string SmallBackgroundImage;
        public string BackgroundImage;
        public string BackBackgroundImage;
        public string WideBackgroundImage;
        public string WideBackBackgroundImage;
    }

    public class Tiles {
        public static void UpdateMainFlipTile(TileData tileData) {
            // First() throws InvalidOperationException when ActiveTiles is empty; on Windows Phone
            // the first active tile is the application's primary tile.
            ShellTile.ActiveTiles.First().Update(new FlipTileData {
                Title = tileData.Title,
                BackTitle = tileData.BackTitle,
                BackContent = tileData.BackContent,
                WideBackContent = tileData.WideBackContent,
                Count = tileData.Count,
                SmallBackgroundImage = ToUri(tileData.SmallBackgroundImage),
                BackgroundImage = ToUri(tileData.BackgroundImage),
                BackBackgroundImage = ToUri(tileData.BackBackgroundImage),
                WideBackgroundImage = ToUri(tileData.WideBackgroundImage),
                WideBackBackgroundImage = ToUri(tileData.WideBackBackgroundImage)
            });
        }

        /// <summary>
        /// Null stays null so unset images stay unset; any other string is accepted as relative or
        /// absolute, so Assets/Tile.png yields a relative Uri.
        /// </summary>
        private static Uri ToUri(string path) {
            return path == null ? null : new Uri(path, UriKind.RelativeOrAbsolute);
        }
    }
}
