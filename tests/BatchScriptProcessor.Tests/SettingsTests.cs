/*
 * Checks the batch script processor's saved settings. LoadSettings must write every later change
 * back to its JSON file, including a status change to a file entry that is already in the list.
 * BSPState must also round-trip through Json.NET, with statuses stored by name and unknown names
 * refused. Each test instance uses its own temporary folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;

using Newtonsoft.Json;
using Xunit;

namespace BatchScriptProcessor.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps tests from sharing a settings file; the test never
        /// creates this folder, so it exists only if LoadSettings makes it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsFileKeepsEveryChange()
        {
            var filename = Path.Combine(folder, "Settings.json");
            // The file does not exist yet, so this load starts from defaults; MaxTime 90 and the
            // Done status set after Add must both reach disk without an explicit save.
            var settings = Program.LoadSettings(filename);
            settings.MaxTime = 90;
            var file = new BSPFile { Filename = @"C:\work\Plan2.dwg", Status = FileStatus.ToDo };
            settings.Files.Add(file);
            file.Status = FileStatus.Done;

            var loaded = Program.LoadSettings(filename);

            Assert.Equal(90, loaded.MaxTime);
            // AlarmTime is never set, so 40 is the default that the fresh file must carry.
            Assert.Equal(40, loaded.AlarmTime);
            var kept = Assert.Single(loaded.Files);
            Assert.Equal(@"C:\work\Plan2.dwg", kept.Filename);
            Assert.Equal(FileStatus.Done, kept.Status);
        }

        [Fact]
        public void FileListKeepsStatusesByName()
        {
            var state = new BSPState
            {
                Files = [new BSPFile { Filename = "A.dwg", Status = FileStatus.Locked }, new BSPFile { Filename = "B.dwg", Status = FileStatus.ToDo }],
                ScriptFilename = "Purge.scr",
                MaxTime = 120,
            };

            var json = JsonConvert.SerializeObject(state);
            // Statuses are written as enum names, not numbers.
            Assert.Contains("\"Status\":\"Locked\"", json);

            var loaded = JsonConvert.DeserializeObject<BSPState>(json);
            Assert.Equal(new[] { FileStatus.Locked, FileStatus.ToDo }, loaded.Files.Select(f => f.Status).ToArray());
            Assert.Equal("Purge.scr", loaded.ScriptFilename);
            Assert.Equal(120, loaded.MaxTime);
        }

        [Fact]
        public void StatusThatIsNoFileStatusIsRefused()
        {
            // Finished is not a FileStatus name, so deserializing must throw rather than fall back
            // to a default.
            var json = "{\"Files\":[{\"Filename\":\"A.dwg\",\"Status\":\"Finished\"}]}";
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<BSPState>(json));
        }
    }
}
