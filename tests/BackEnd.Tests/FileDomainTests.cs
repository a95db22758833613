/*
 * Checks the file-format registry and the Image type. It covers recognition by extension whatever
 * the case, the filter string for file dialogs, the disk search for the first supported image, and
 * how an Image takes its name, folder and format from a path, including after a rename.
 */
using System;
using System.IO;
using Melralor.Public.FileDomain;
using Melralor.Public.FileDomain.FileFormat;
using Xunit;

namespace BackEnd.Tests
{
    public class FileDomainTests
    {
        [Fact]
        public void FileFormats_AreRecognisedByExtensionWhateverTheCase()
        {
            Assert.True(FileFormatManager.IsFileASupportedImage(@"C:\pics\A.JPEG"));
            Assert.False(FileFormatManager.IsFileASupportedImage(@"C:\pics\notes.txt"));
            Assert.False(FileFormatManager.IsFileASupportedImage(String.Empty));
            Assert.Equal("image/png", FileFormatManager.GetMIME("x.PNG"));
            // An unsupported extension gives a null MIME type.
            Assert.Null(FileFormatManager.GetMIME("x.txt"));
            Assert.IsType<GifFileFormat>(FileFormatManager.GetImplementation("a.gif"));
            Assert.True(FileFormatManager.IsExtensionSupported(".BMP"));
            // The extension must carry its leading dot; "bmp" alone is rejected.
            Assert.False(FileFormatManager.IsExtensionSupported("bmp"));
        }

        [Fact]
        public void FilterString_LeadsWithTheDefaultFormatAndEndsWithAllFiles()
        {
            string filter = FileFormatManager.GetFileTypesFilterString(new JpegFileFormat());

            Assert.StartsWith("jpg|*.jpg|", filter);
            Assert.EndsWith("|All files|*.*", filter);
            foreach (string ext in new[] { ".jpeg", ".png", ".gif", ".bmp" })
                Assert.Contains(ext.TrimStart('.') + "|*" + ext + "|", filter);
            // Splitting on "|*.jpg|" yields one more piece than there are matches, so a result of
            // 1 means jpg is listed only once, even though it also leads the filter.
            Assert.Equal(1, filter.Split(new[] { "|*.jpg|" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void FirstSupportedImage_IsSearchedInTheFolderThenItsSubfolders()
        {
            // Each run works in its own uniquely named temporary folder.
            string root = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid());
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "empty"));
                Directory.CreateDirectory(Path.Combine(root, "trip", "day1"));
                File.WriteAllText(Path.Combine(root, "readme.txt"), "x");
                File.WriteAllText(Path.Combine(root, "trip", "day1", "beach.png"), "x");

                // The text file is skipped, and the image two levels down is found when the top
                // level has none.
                Assert.Equal(Path.Combine(root, "trip", "day1", "beach.png"), FileFormatManager.GetFirstSupportedImageLFS(root));

                File.WriteAllText(Path.Combine(root, "top.gif"), "x");
                // An image directly in the folder wins over a deeper one, so the folder's own
                // files are searched before its subfolders.
                Assert.Equal(Path.Combine(root, "top.gif"), FileFormatManager.GetFirstSupportedImageLFS(root));
                Assert.Null(FileFormatManager.GetFirstSupportedImageLFS(Path.Combine(root, "empty")));
            }
            finally
            {
                // The recursive delete removes everything created above, even when an assertion
                // fails.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Image_TakesNameFormatAndContainerFromItsPathAndFollowsARename()
        {
            Image image = new Image(@"C:\pics\2010\beach.JPG");

            Assert.Equal("beach.JPG", image.FileName);
            Assert.Equal(@"C:\pics\2010", image.ContainerLocation);
            Assert.True(image.IsSupportedImage);
            Assert.IsType<JpegFileFormat>(image.FileFormat);
            Assert.True(image.IsFullSizeOriginal);

            // A rename re-derives name, container and format; an unsupported extension leaves
            // FileFormat null.
            image.ReflectRename(@"C:\docs\notes.txt");

            Assert.Equal("notes.txt", image.FileName);
            Assert.Equal(@"C:\docs", image.ContainerLocation);
            Assert.False(image.IsSupportedImage);
            Assert.Null(image.FileFormat);
        }
    }
}
