/*
 * Tests an asset's file helpers against a newly saved TextureAsset: mapping paths to local form,
 * existence checks, JSON round trips, image and icon loading with fallbacks, and the lifetime of
 * registered objects. The ModAssetCreatorHandleUtil tests then check path validation by extension
 * and file type, and copying outside files into the asset folder. Every test builds its asset
 * through NewAsset, so each one starts from an empty asset folder and writes only the PNG files it
 * needs with WritePng.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModFrameworkNs.Publish;
using UnityEngine;
using Xunit;
using static ModFramework.Tests.TestMods;
using static ModFrameworkNs.Publish.ModAssetCreatorHandleUtil;

namespace ModFramework.Tests
{
    public class AssetFileTests
    {
        /// <summary>
        /// Reset with a null asset and then Save give an asset whose Folder lies inside a brand-new
        /// mod folder, so no files are shared between tests.
        /// </summary>
        private static TextureAsset NewAsset() => SaveNew(new TextureAsset.Creator(), NewMod(NewFolder()));

        [Fact]
        public void AssetFilesAndJson()
        {
            var asset = NewAsset();
            var path = WritePng(asset.GetFilePath("a.png"), 1, 1);

            // The local path is the asset folder's own name joined with the file name, not an
            // absolute path, and a null path maps to an empty string rather than null.
            Assert.Equal(Path.Combine(Path.GetFileName(asset.Folder), "a.png"), asset.ToLocalFilePath(path));
            Assert.Equal("", asset.ToLocalFilePath(null));
            Assert.True(asset.HasFile("a.png"));
            // A name with a drive-style prefix such as c:a.png must be refused even though a.png
            // exists.
            Assert.False(asset.HasFile("b.png") || asset.HasFile("c:a.png"));
            Assert.Equal(path, asset.GetFilePathOrEmpty("a.png"));
            // A missing file gives null here, not an empty string.
            Assert.Null(asset.GetFilePathOrEmpty("b.png"));

            // Writing null is expected to produce the empty JSON object {}, and reading a missing
            // file gives null instead of throwing.
            asset.ToJsonFile("null.json", null);
            Assert.Equal("{}", File.ReadAllText(asset.GetFilePath("null.json")));
            asset.ToJsonFile("numbers.json", new Numbers { Values = new[] { 3 } });
            Assert.Equal(new[] { 3 }, asset.FromJsonFile<Numbers>("numbers.json").Values);
            Assert.Null(asset.FromJsonFile<Numbers>("missing.json"));
        }

        [Fact]
        public void AssetImagesIconsAndObjects()
        {
            var asset = NewAsset();
            WritePng(asset.GetFilePath("a.png"), 8, 4);
            // The fallbacks are checked with Assert.Same, so on a missing file the loaders must
            // hand back the caller's own instance.
            var fallback = new Texture2D(1, 1);
            var fallbackSprite = Sprite.Create(fallback, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

            var image = asset.LoadImage("a.png");
            Assert.Equal((8, 4), (image.width, image.height));
            Assert.Null(asset.LoadImage("missing.png"));
            // LoadFixedSizeImage resizes: the 8x4 file comes back as 2x3.
            image = asset.LoadFixedSizeImage("a.png", 2, 3);
            Assert.Equal((2, 3), (image.width, image.height));
            Assert.Same(fallback, asset.LoadFixedSizeImage("missing.png", 2, 3, fallback));
            // Icons are expected at a height of 64 whatever the source size, here 8x4.
            Assert.Equal(64, asset.LoadIcon("a.png").texture.height);
            Assert.Same(fallbackSprite, asset.LoadIcon("missing.png", fallbackSprite));
            // On a missing file a new 5x6 image is created instead of null.
            image = asset.LoadOrCreateImage("missing.png", 5, 6);
            Assert.Equal((5, 6), (image.width, image.height));

            // Setting IconName in the metadata is enough for Icon and IconPath to find the file,
            // without reloading the asset.
            asset.GenericMetadata.Description.IconName = "a.png";
            Assert.Equal(64, asset.Icon.texture.width);
            Assert.Equal(asset.GetFilePath("a.png"), asset.IconPath);

            // Objects registered with the default flag are destroyed when the asset is disposed,
            // while passing false keeps the object out of that lifetime, so notRegistered is still
            // true after Dispose.
            var kept = asset.RegisterObject(new Texture2D(1, 1));
            var notRegistered = asset.RegisterObject(new Texture2D(1, 1), false);
            Object destroyed = asset.RegisterObject(new Texture2D(1, 1));
            var reference = destroyed;
            // DestroyObject destroys the object, so the other reference turns false, and also sets
            // the caller's variable to null through ref.
            asset.DestroyObject(ref destroyed);
            Assert.Null(destroyed);
            Assert.False(reference);
            Assert.True(kept);
            asset.Dispose();
            Assert.False(kept);
            Assert.True(notRegistered);
        }

        [Fact]
        public void HandleUtilChecksPaths()
        {
            var asset = NewAsset();
            WritePng(asset.GetFilePath("in.png"), 1, 1);
            var outside = WritePng(Path.Combine(NewFolder(), "out.png"), 1, 1);

            // With a null asset, an absolute path outside any asset is accepted when the file
            // exists.
            Assert.True(IsValidPath(asset, "in.png") && IsValidPath(null, outside));
            Assert.False(IsValidPath(asset, "none.png"));
            Assert.True(IsValidPath(asset, "in.png", ".png"));
            Assert.False(IsValidPath(asset, "in.png", ".jpg"));
            // For Image and Sprite only the extension counts: any.png passes though it does not
            // exist, while in.jpg is refused.
            Assert.True(IsValidPath(asset, "any.png", FileExType.Image));
            Assert.False(IsValidPath(asset, "in.jpg", FileExType.Image));
            Assert.True(IsValidPath(asset, "any.png", FileExType.Sprite));
            // File requires the file to exist, either inside the asset or at an absolute path.
            Assert.True(IsValidPath(asset, "in.png", FileExType.File) && IsValidPath(asset, outside, FileExType.File));
            Assert.False(IsValidPath(asset, "none.png", FileExType.File));

            Assert.Equal("in.png", GetExistFileNameOrDefault(asset, "in.png", "default.png"));
            Assert.Equal("default.png", GetExistFileNameOrDefault(asset, "none.png", "default.png"));
            Assert.Equal(asset.GetFilePath("in.png"), GetExistFilePathOrEmpty(asset, "in.png"));
            Assert.Null(GetExistFilePathOrEmpty(asset, "none.png"));
        }

        [Fact]
        public void HandleUtilCopiesFilesIntoTheAsset()
        {
            var asset = NewAsset();
            var outside = WritePng(Path.Combine(NewFolder(), "out.png"), 1, 1);

            // TryCopyFileToLocal returns the full destination path, while
            // CopyFileToLocalByFileName returns only the file name and keeps the source's name.
            Assert.Equal(asset.GetFilePath("copy.png"), TryCopyFileToLocal(asset, outside, "copy.png"));
            Assert.Equal("out.png", CopyFileToLocalByFileName(asset, outside));
            // Copying the same file again, or passing an old name, still returns out.png rather
            // than a renamed copy.
            Assert.Equal("out.png", CopyFileToLocalByFileName(asset, outside));
            Assert.Equal("out.png", CopyFileToLocalByFileName(asset, outside, "old.png"));
            Assert.Equal(asset.GetFilePath("out.png"), TryCopyFileToLocalByFileName(asset, outside, out var fileName));
            Assert.Equal("out.png", fileName);
            // All three copy helpers return null when the source file is missing.
            Assert.Null(TryCopyFileToLocal(asset, "missing.png", "copy.png"));
            Assert.Null(CopyFileToLocalByFileName(asset, "missing.png"));
            Assert.Null(TryCopyFileToLocalByFileName(asset, "missing.png", out _));

            var names = new List<string>();
            GetFileNames(asset, "*.png", names);
            // Only copy.png and out.png exist at this point; both lists are sorted so the check
            // does not depend on enumeration order.
            Assert.Equal(new[] { "copy.png", "out.png" }, names.OrderBy(name => name));
            var paths = new List<string>();
            GetFilePaths(asset, "*.png", paths);
            Assert.Equal(new[] { asset.GetFilePath("copy.png"), asset.GetFilePath("out.png") }, paths.OrderBy(path => path));
        }
    }
}
