/*
 * Loads the EvnoVan assembly and reads its compiled WPF resources to check that the main window
 * page and each picture it uses are embedded under src/, beside the page.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace BrisaVo.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void PicturesOfTheMainWindowAreStoredBesideItsPage()
        {
            var program = Assembly.Load("EvnoVan");
            using (var reader = new ResourceReader(program.GetManifestResourceStream("EvnoVan.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();

                // The page and the code name the pictures "Images/<name>.png", relative to the page.
                Assert.Contains("src/mainwindow.baml", names);
                foreach (var picture in new[] { "Balance_Board0", "BlackBack", "Refresh_Icon", "Refresh_Icon_blured", "FootPrint", "CenterOfGravity", "Wait" })
                {
                    // Keys in the .g.resources table are stored in lower case, so the expected
                    // path is lowered before the search.
                    Assert.Contains(("src/Images/" + picture + ".png").ToLowerInvariant(), names);
                }
            }
        }
    }
}
