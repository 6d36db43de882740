/*
 * Parses the localized text of each of six drawing-tool keys as a ToolType name, and checks the
 * six are distinct and none is Text.
 */
using System;
using System.Linq;
using Prinera.Tests.Contracts;
using Prinera.Utilities.DrawToolsLib;
using Prinera.Utilities.Localization;
using Xunit;

namespace Prinera.Tests.Draw
{
    [Collection("App")]
    public class ToolTypeTests
    {
        [Fact]
        public void EachDrawToolTextNamesItsOwnTool()
        {
            // Touching AppHost runs its static setup before LocalizationManager is used.
            _ = AppHost.Settings;
            var tools = new[] { "S_Pointer", "S_FreeHand", "S_Line", "S_Arrow", "S_Rectangle", "S_Circle" }
                .Select(key => (ToolType)Enum.Parse(typeof(ToolType), LocalizationManager.GetValue(key))).ToList();
            Assert.Equal(tools.Count, tools.Distinct().Count());
            Assert.DoesNotContain(ToolType.Text, tools);
        }
    }
}
