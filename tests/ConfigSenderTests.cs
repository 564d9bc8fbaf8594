/*
 * Checks the node registered as ConfigSender. Given a ConfigMaker config, either as a JSON string
 * or from a saved file, it lists each variable as path/name with its values flattened to one
 * string, and publishes the values to the static Double, String and Color data holders. The
 * holders are singletons, so what one test publishes is still there for the next.
 */
using System.Collections.Generic;
using System.IO;
using Example;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VVVV.Lib;
using VVVV.Utils.VColor;
using Xunit;

namespace Tests
{
    //one class, so that no two tests publish to the shared data holders at once
    public class ConfigSenderTests
    {
        private readonly NodeHost FSender = new NodeHost("ConfigSender");

        /// <summary>
        /// Built once for the class and shared by every test; it holds speed and tint under root
        /// and title under scene.
        /// </summary>
        private static readonly NodeHost Maker = MakeConfig();

        private static NodeHost MakeConfig()
        {
            NodeHost maker = new NodeHost("ConfigMaker");
            maker.Frame(@"{""Variable Name"":[""speed""], ""Value"":[[1,2.5]], ""Add/Change Value"":[true]}");
            maker.Frame(@"{""Variable Name"":[""tint""], ""Color"":[[{""R"":1,""G"":0,""B"":0,""A"":1}]], ""Add/Change Color"":[true]}");
            maker.Frame(@"{""Variable Name"":[""title""], ""Variable Path"":[""scene""], ""String"":[[""a"",""b""]], ""Add/Change String"":[true]}");
            return maker;
        }

        /// <summary>
        /// Every variable is published under path/name. Root variables also appear under their bare
        /// name (speed and tint), while title under scene does not.
        /// </summary>
        private static void AssertPublished(JObject outputs)
        {
            Assert.Equal(new[] { "root/speed" }, ConfigMakerTests.Slices(outputs, "Values names"));
            Assert.Equal(new[] { "1,2.5" }, ConfigMakerTests.Slices(outputs, "Values "));
            Assert.Equal(new[] { "scene/title" }, ConfigMakerTests.Slices(outputs, "Strings names"));
            Assert.Equal(new[] { "\"a\",\"b\"" }, ConfigMakerTests.Slices(outputs, "Strings"));
            Assert.Equal(new[] { "root/tint" }, ConfigMakerTests.Slices(outputs, "Colors Names"));
            Assert.Equal(new[] { "Color [Red]" }, ConfigMakerTests.Slices(outputs, "Colors"));

            Assert.Equal(new List<double> { 1, 2.5 }, DoubleDataHolder.Instance.GetData("root/speed"));
            Assert.Equal(new List<double> { 1, 2.5 }, DoubleDataHolder.Instance.GetData("speed"));
            Assert.Equal(new List<string> { "a", "b" }, StringDataHolder.Instance.GetData("scene/title"));
            Assert.Null(StringDataHolder.Instance.GetData("title"));
            Assert.Equal(new List<RGBAColor> { new RGBAColor(1, 0, 0, 1) }, ColorDataHolder.Instance.GetData("tint"));
        }

        [Fact]
        public void PublishesTheJsonConfig()
        {
            // An empty line changes no pin and only evaluates again, giving the maker's current
            // JSON.
            string json = (string)Maker.Frame("{}")["JSON"][0];

            // A true JSON(t)/FromFile(f) makes the node read JSON Config, where the file test
            // leaves it alone and loads from Path.
            AssertPublished(FSender.Frame(@"{""JSON(t)/FromFile(f)"":[true], ""JSON Config"":[" + JsonConvert.ToString(json) + "]}"));
        }

        [Fact]
        public void PublishesTheConfigLoadedFromAFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Maker.Frame(@"{""Path"":[" + JsonConvert.ToString(file) + @"], ""Save"":[true]}");

            AssertPublished(FSender.Frame(@"{""Path"":[" + JsonConvert.ToString(file) + @"], ""Load"":[true]}"));
            File.Delete(file);
        }

        [Fact]
        public void ASecondConfigRemovesTheNamesOnlyTheFirstHad()
        {
            // Json.NET accepts the single-quoted strings in this config.
            FSender.Frame(@"{""JSON(t)/FromFile(f)"":[true], ""JSON Config"":[""{'Data':{'root':{'Values':{'old':[1],'kept':[2]}}}}""]}");

            // The toggle keeps its true slice from the previous frame. Names that only the first
            // config had are dropped under both path/name and bare name, and kept takes its new
            // value, 3.
            FSender.Frame(@"{""JSON Config"":[""{'Data':{'root':{'Values':{'kept':[3]}}}}""]}");

            Assert.Null(DoubleDataHolder.Instance.GetData("root/old"));
            Assert.Null(DoubleDataHolder.Instance.GetData("old"));
            Assert.Equal(new List<double> { 3 }, DoubleDataHolder.Instance.GetData("kept"));
        }
    }
}
