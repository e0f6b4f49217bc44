/*
 * Tests of the update path. A helper writes a one-file manifest, and the splash applies it. Other
 * tests save and load manifests with filtering by operating system and a self hash, resolve
 * absolute paths from each prefix, and compare MD5 hashing of text and files. StartTests reuses
 * MakeManifest.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace NGAppStart.Tests
{
    public class UpdateTests
    {
        // A manifest that brings "new" over a target that holds "old", in a folder whose name is not all ASCII
        public static string MakeManifest(out string target)
        {
            // The GUID gives every call a fresh folder.
            string folder = Path.Combine(Path.GetTempPath(), "Übernahme-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "source.txt"), "new");
            target = Path.Combine(folder, "target.txt");
            File.WriteAllText(target, "old");

            NGAppUpdateManifest manifest = new NGAppUpdateManifest();
            manifest.Version = "2.0";
            manifest.FileUpdates.Add(new ApplicationUpdate
            {
                Name = "target.txt", SourceURIPrefix = folder, SourceURI = "source.txt",
                TargetURIPrefix = folder, TargetURI = "target.txt", CheckSum = HashComputer.GetHash("new")
            });
            string manifestPath = Path.Combine(folder, "manifest.xml");
            manifest.SaveManifest(manifestPath);
            return manifestPath;
        }

        [Fact]
        public void SplashAppliesGivenManifestAndRestarts()
        {
            string manifest = MakeManifest(out string target);
            SplashScreen splash = new SplashScreen();
            splash.ParameterArg = manifest;

            // Run shows the splash, whose Shown handler applies the manifest and closes the form;
            // closing ends Run.
            Application.Run(splash);

            Assert.True(splash.RestartApplication);
            Assert.Equal("new", File.ReadAllText(target));
            // The target already holds "new", so nothing is replaced. A non-manifest file and a
            // missing path both fail to load and give false.
            Assert.False(new SplashScreen().ApplyManifest(manifest));
            Assert.False(new SplashScreen().ApplyManifest(target));
            Assert.False(new SplashScreen().ApplyManifest(target + ".missing"));
        }

        [Fact]
        public void ManifestRoundTripKeepsThisOSFilesAndSelfHash()
        {
            string path = Path.GetTempFileName();
            NGAppUpdateManifest manifest = new NGAppUpdateManifest();
            manifest.Version = "3.1";
            // One entry per file type; loading keeps Common plus only the entry that matches this
            // operating system's bitness.
            foreach (string fileType in new[] { "Common", "x86", "x64" })
            {
                manifest.FileUpdates.Add(new ApplicationUpdate
                {
                    Name = fileType, FileType = fileType, SourceURI = "a", TargetURI = "b", SizeInBytes = 42, CheckSum = "c"
                });
            }
            manifest.SaveManifest(path);
            Assert.Matches("^[0-9a-f]{32}$", XDocument.Load(path).Root.Attribute("hash").Value);

            // The same manifest with fileType as the first attribute of each File
            XDocument moved = XDocument.Load(path);
            foreach (XElement file in moved.Root.Elements("File"))
            {
                // OrderBy on a bool puts false first and is stable, so fileType moves to the front
                // while the other attributes keep their order.
                file.ReplaceAttributes(file.Attributes().OrderBy(attribute => attribute.Name != "fileType").ToList());
            }
            string movedPath = path + ".moved.xml";
            moved.Save(movedPath);

            foreach (string manifestPath in new[] { path, movedPath })
            {
                NGAppUpdateManifest loaded = new NGAppUpdateManifest();
                Assert.True(loaded.LoadManifest(manifestPath));
                Assert.Equal("3.1", loaded.Version);
                Assert.Equal(new[] { "Common", Environment.Is64BitOperatingSystem ? "x64" : "x86" },
                    loaded.FileUpdates.Select(f => f.Name));
                // SizeInBytes survives the round trip as a number.
                Assert.Equal(42, loaded.FileUpdates[0].SizeInBytes);
            }
        }

        [Theory]
        [InlineData("%AppRoot%", "sub/f.txt", "{AppRoot}/sub/f.txt")]
        [InlineData("%AppData%", "f.txt", "/usr/share/NGAppStart/f.txt")]
        [InlineData("%DrvRoot%", "f.txt", "/Pritatro Scanner/Common/f.txt")]
        [InlineData("/tmp/updates", "/f.txt", "/tmp/updates/f.txt")]
        [InlineData("", "http://localhost/updates/f.txt", "http://localhost/updates/f.txt")]
        public void AbsolutePathsFollowThePrefix(string prefix, string uri, string expected)
        {
            // The %AppRoot% case depends on where the tests run, so its expected value is filled
            // in at run time.
            expected = expected.Replace("{AppRoot}", Application.StartupPath);
            ApplicationUpdate update = new ApplicationUpdate
            {
                SourceURIPrefix = prefix, SourceURI = uri, TargetURIPrefix = prefix, TargetURI = uri
            };

            // An empty prefix leaves a full URL unchanged, and a folder prefix joined with a name
            // starting with a slash yields a single separator.
            Assert.Equal(expected, update.AbsoluteSourcePath);
            Assert.Equal(expected, update.AbsoluteTargetPath);
        }

        [Fact]
        public void HashesOfTextAndFileAgree()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashComputer.GetHash("abc"));
            // The file is already open for reading, so hashing has to open it with sharing that
            // allows another reader.
            using (File.OpenRead(path)) // while another reader has it open
            {
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashComputer.GetFileMD5HashHEX(new FileInfo(path)));
            }
        }
    }
}
