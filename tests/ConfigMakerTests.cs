/*
 * Drives the node registered as ConfigMaker through NodeHost frames and checks its outputs: the
 * Paths pin, the names pin of each kind, and the Data object held in the first slice of the JSON
 * pin. xUnit builds a new instance for each test, so each test gets a fresh node. Within one test
 * the frames share that node's state. Pins not named in a frame keep their last slices, while
 * bangs fall back to false. So a frame naming only Remove, Delete Path or Load acts on the name
 * and path set by an earlier frame.
 */
using System.IO;
using Example;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ConfigMakerTests
    {
        private readonly NodeHost FMaker = new NodeHost("ConfigMaker");

        /// <summary>
        /// Reads an output pin as a string array; ConfigSenderTests uses it as well.
        /// </summary>
        internal static string[] Slices(JObject outputs, string pin)
        {
            return outputs[pin].ToObject<string[]>();
        }

        /// <summary>
        /// The JSON pin's first slice is itself a JSON string, so it is parsed here before its Data
        /// object is taken.
        /// </summary>
        private static JToken Data(JObject outputs)
        {
            return JObject.Parse((string)outputs["JSON"][0])["Data"];
        }

        [Fact]
        public void AddOrChangePutsEachNamedVariableUnderItsPath()
        {
            // No Variable Path is given, so its default slice applies, and the test expects that
            // to be root. The empty second name is left out of every names list, and speed takes
            // the first Value bin, [1,2].
            JObject outputs = FMaker.Frame(@"{""Variable Name"":[""speed"","""",""title""], ""Value"":[[1,2],[7],[3]],
                ""Toggle"":[[true]], ""String"":[[""on""]], ""Color"":[[{""R"":1,""G"":0,""B"":0,""A"":1}]],
                ""Add/Change Toggle"":[true], ""Add/Change Value"":[true], ""Add/Change String"":[true], ""Add/Change Color"":[true]}");

            Assert.Equal(new[] { "root" }, Slices(outputs, "Paths"));
            foreach (string pin in new[] { "Toggles names", "Values names", "Strings names", "Colors Names" })
            {
                Assert.Equal(new[] { "speed, title" }, Slices(outputs, pin));
            }
            Assert.Equal(new JArray(1.0, 2.0), Data(outputs)["root"]["Values"]["speed"]);
            Assert.Equal(new JArray("on"), Data(outputs)["root"]["Strings"]["title"]);

            // Names pins give one slice per path, in the order of Paths: "speed, title" for root,
            // then "gain" for scene.
            outputs = FMaker.Frame(@"{""Variable Name"":[""speed"",""gain""], ""Variable Path"":[""root"",""scene""],
                ""Value"":[[5],[6]], ""Add/Change Value"":[true]}");

            Assert.Equal(new[] { "root", "scene" }, Slices(outputs, "Paths"));
            Assert.Equal(new[] { "speed, title", "gain" }, Slices(outputs, "Values names"));
            Assert.Equal(new JArray(5.0), Data(outputs)["root"]["Values"]["speed"]);
            Assert.Equal(new JArray(6.0), Data(outputs)["scene"]["Values"]["gain"]);
        }

        [Fact]
        public void RemoveDropsNamesAndAnEmptiedPathWhenAsked()
        {
            FMaker.Frame(@"{""Variable Name"":[""a""], ""Variable Path"":[""scene""], ""Toggle"":[[true]], ""Value"":[[1]],
                ""String"":[[""x""]], ""Color"":[[{""R"":1,""G"":1,""B"":1,""A"":1}]],
                ""Add/Change Toggle"":[true], ""Add/Change Value"":[true], ""Add/Change String"":[true], ""Add/Change Color"":[true]}");

            // String is not removed, so a stays in scene and the path survives, while Values names
            // gives an empty slice for it.
            JObject outputs = FMaker.Frame(@"{""Remove Toggle"":[true], ""Remove Value"":[true], ""Remove Color"":[true],
                ""Remove Group If Zero Count"":[true]}");

            Assert.Equal(new[] { "scene" }, Slices(outputs, "Paths"));
            Assert.Equal(new[] { "" }, Slices(outputs, "Values names"));
            Assert.Equal(new[] { "a" }, Slices(outputs, "Strings names"));

            // Removing the last kind empties scene, and with Remove Group If Zero Count set the
            // path goes and Data becomes {}.
            outputs = FMaker.Frame(@"{""Remove String"":[true], ""Remove Group If Zero Count"":[true]}");

            Assert.Empty(Slices(outputs, "Paths"));
            Assert.Equal("{}", Data(outputs).ToString());
        }

        [Fact]
        public void CreatePathAddsAnEmptyPathAndDeletePathRemovesIt()
        {
            // With no variable named, the path is created empty, so each names pin gives one empty
            // slice.
            JObject outputs = FMaker.Frame(@"{""Variable Path"":[""empty""], ""Create Path"":[true]}");

            Assert.Equal(new[] { "empty" }, Slices(outputs, "Paths"));
            Assert.Equal(new[] { "" }, Slices(outputs, "Values names"));

            // Delete Path uses the Variable Path "empty" left from the previous frame.
            outputs = FMaker.Frame(@"{""Delete Path"":[true]}");

            Assert.Empty(Slices(outputs, "Paths"));
        }

        [Fact]
        public void SaveClearAndLoadGoThroughTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string saved = (string)FMaker.Frame(@"{""Variable Name"":[""tint""], ""Color"":[[{""R"":1,""G"":0.5,""B"":0,""A"":0.5}]],
                ""Add/Change Color"":[true], ""Path"":[" + JsonConvert.ToString(file) + @"], ""Save"":[true]}")["JSON"][0];

            // Save writes exactly the text of the JSON output slice to the file at Path.
            Assert.Equal(saved, File.ReadAllText(file));

            JObject outputs = FMaker.Frame(@"{""Clear"":[true]}");

            Assert.Empty(Slices(outputs, "Paths"));

            outputs = FMaker.Frame(@"{""Load"":[true]}");

            Assert.Equal(saved, (string)outputs["JSON"][0]);
            Assert.Equal(new[] { "tint" }, Slices(outputs, "Colors Names"));

            // Loading from a file that does not exist is expected to leave the JSON output as it
            // was.
            outputs = FMaker.Frame(@"{""Path"":[" + JsonConvert.ToString(file + ".missing") + @"], ""Load"":[true]}");

            Assert.Equal(saved, (string)outputs["JSON"][0]);
            File.Delete(file);
        }
    }
}
