/*
 * These tests run command rows through the full EXECUTE path and then check the effects on both
 * instances through the SDK. Execute saves connections to both domains, writes the rows on Sheet1,
 * runs the ribbon button through a new ModuleDriver, and returns the first column of each row in
 * Sheet1Output. Because xUnit makes a new instance for each test, every test gets its own _tag,
 * and the names built from it do not collide with other tests or earlier runs. The card and data
 * set tests also read instance state before or after Execute to decide what to expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SellaLor;
using SellaLor.Model.Resource;
using SellaLor.Model.Resource.cardkpi;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// Card, page and data set command rows run by EXECUTE from instance A (8443) to B (8444), the
    /// results read from "Sheet1Output" and the instances read back through the SDK. Names carry a tag,
    /// so a second run against the same instances finds its own pages.
    /// </summary>
    public class ContentCommandJobTests
    {
        private const string A = ModuleDriver.DomainA, B = ModuleDriver.DomainB;
        /// <summary>
        /// These are fixed ids that the seeded instances are expected to hold. ProfitA and ProfitB
        /// are the beast mode formula ids that a copied card is expected to have swapped, one for
        /// the other.
        /// </summary>
        private const string SalesB = "7b9d2e60-0b22-4c7f-8d02-5a1e00001001", CustomersB = "7b9d2e60-0b22-4c7f-8d02-5a1e00001002";
        private const string ProfitA = "calculation_5a1e0001-0000-4000-8000-0000000000a1", ProfitB = "calculation_7b9d0001-0000-4000-8000-0000000000b1";
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// The first 8 hex digits of a new Guid.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void CardCommands_CopyWithBeastModesAndDrillCards_SyncAndMissingCard()
        {
            using (MelletraClient b = ModuleDriver.Sdk(B))
            {
                // The target page is created on B before the rows run, so one row can name it by
                // title and another by its id.
                long pageId = long.Parse(b.Resources.CreatePageAsync(None, "CC Cards " + _tag, null).Result.Id);
                // The rows are: a card by id to a page by title, a card by title to the page by id
                // with a data set in the column after Options, a card that does not exist, and a
                // sync onto the existing card 4101.
                List<string> results = Execute(
                    new[] { "TRUE", "copycard", A, "4001", B, "CC Cards " + _tag, "" },
                    new[] { "TRUE", "copycard", A, "Top Customers", B, pageId.ToString(), "", CustomersB },
                    new[] { "TRUE", "copycard", A, "No Such Card " + _tag, B, pageId.ToString(), "" },
                    new[] { "TRUE", "synccard", A, "4001", B, "4101", "" });

                Assert.StartsWith("Success - Card 'Revenue by Region' copied", results[0]);
                Assert.StartsWith("Success - Card 'Top Customers' copied", results[1]);
                Assert.Equal("Error - Card 'No Such Card " + _tag + "' could not be found.", results[2]);
                Assert.StartsWith("Success - Card 4001 synchronized", results[3]);

                List<CardSummary> onPage = CardsOn(b, pageId);
                // The titles are sorted so the comparison does not depend on the order the admin
                // summary lists cards in.
                Assert.Equal(new[] { "Revenue by Region", "Top Customers" }, onPage.Select(c => c.CardTitle).OrderBy(t => t));
                // Data set matched by name (Sales), its Profit beast mode mapped to B's, the drill card copied under the copy.
                foreach (string cardId in new[] { onPage.First(c => c.CardTitle == "Revenue by Region").CardId.ToString(), "4101" })
                {
                    CardKpiDefinition copy = b.Resources.GetEditCardAsync(None, cardId, null).Result.Definition;
                    // Every subscription now points at B's Sales data set.
                    Assert.All(copy.Subscriptions.Values, s => Assert.Equal(SalesB, s.DataSourceId));
                    List<string> formulas = copy.Subscriptions.Values.SelectMany(s => s.Columns).Select(c => c.FormulaId).Where(f => f != null).ToList();
                    Assert.Contains(ProfitB, formulas);
                    Assert.DoesNotContain(ProfitA, formulas);
                    // The drill path must hold exactly one card, whose title then confirms the
                    // drill card was copied.
                    string drill = Assert.Single(b.Resources.GetCardsAsync(None, new List<string> { cardId }, new List<Card.Part> { Card.Part.Metadata }).Result.Single().DrillPath.ids);
                    Assert.Equal("Revenue by Product", b.Resources.GetCardsAsync(None, new List<string> { drill }, new List<Card.Part> { Card.Part.Metadata }).Result.Single().Title);
                }

                string topCustomers = onPage.First(c => c.CardTitle == "Top Customers").CardId.ToString();
                // The data set named in the row wins over matching by name, so this card uses
                // Customers rather than Sales.
                Assert.Equal(CustomersB, b.Resources.GetCardDataSetAsync(None, topCustomers).Result.Datasources.Single().Id);
            }
        }

        [Fact]
        public void PageCommands_CreateMoveCopySyncAndMissingPage()
        {
            string top = "CC Top " + _tag, child = "CC Child " + _tag, copy = "CC Copy " + _tag;
            // In createpage, Destination Info names the parent page, and an empty one puts the
            // page at the top level. changeparentpage uses the same column as the new parent, and
            // an empty one moves the page to the top level.
            List<string> results = Execute(
                new[] { "TRUE", "createpage", A, top, "", "", "" },
                new[] { "TRUE", "createpage", A, child, "", top, "" },
                new[] { "TRUE", "createpage", A, top, "", "", "" },
                new[] { "TRUE", "changeparentpage", A, child, "", "", "" },
                new[] { "TRUE", "changeparentpage", A, top, "", child, "" },
                new[] { "TRUE", "changeparentpage", A, "Ghost " + _tag, "", top, "" },
                new[] { "TRUE", "copypage", A, "3004", B, copy, "" },
                new[] { "TRUE", "syncpage", A, "Customers", B, copy, "" },
                new[] { "TRUE", "copypage", A, "3004", B, copy, "" },
                new[] { "TRUE", "copypage", A, "3004", B, copy, "addtoexistingpage=true" },
                new[] { "TRUE", "syncpage", A, "Customers", B, copy, "" },
                new[] { "TRUE", "syncpage", A, "Customers", B, copy, "allowduplicate=true" });

            Assert.StartsWith("Success - Page '" + top + "' created", results[0]);
            Assert.StartsWith("Success - Page '" + child + "' created", results[1]);
            Assert.StartsWith("Error - Page '" + top + "' already exists", results[2]);
            Assert.Equal("Success - Page '" + child + "' moved to the top level.", results[3]);
            Assert.Equal("Success - Page '" + top + "' moved under '" + child + "'.", results[4]);
            Assert.Equal("Error - Page 'Ghost " + _tag + "' could not be found.", results[5]);
            // This first copy creates the page "copy" on B.
            Assert.StartsWith("Success - 1 of 1 card(s) copied to page", results[6]);
            Assert.Equal("Success - 1 of 1 card(s) synchronized to page '" + copy + "'.", results[7]);
            // Without addtoexistingpage, copying to a page that already exists is refused.
            Assert.StartsWith("Error - Page '" + copy + "' already exists", results[8]);
            // With addtoexistingpage, the card is added to the existing page, which now holds two
            // cards with the same title.
            Assert.StartsWith("Success - 1 of 1 card(s) copied to page", results[9]);
            // The page now holds two cards of that title: the row reads the page afresh and cannot pair them,
            // unless allowduplicate lets it take the first.
            Assert.StartsWith("ERROR - Card 'Top Customers': More than one Card on the destination page is named 'Top Customers'.", results[10]);
            Assert.Equal("Success - 1 of 1 card(s) synchronized to page '" + copy + "'.", results[11]);

            using (MelletraClient a = ModuleDriver.Sdk(A), b = ModuleDriver.Sdk(B))
            {
                List<PageSummary> pagesA = a.Resources.GetPageAdminSummaryAsync(None, 10000, 0).Result.PageAdminSummaries;
                PageSummary childPage = pagesA.Single(p => p.PageTitle == child);
                // The child page ends at the top level, and top ends under child, which matches
                // rows 4 and 5.
                Assert.Null(childPage.ParentPageId);
                Assert.Equal(childPage.PageId, pagesA.Single(p => p.PageTitle == top).ParentPageId);
                PageSummary copyPage = b.Resources.GetPageAdminSummaryAsync(None, 10000, 0).Result.PageAdminSummaries.Single(p => p.PageTitle == copy);
                // The two cards with the same title from the copy and the add are both still on
                // the page.
                Assert.Equal(new[] { "Top Customers", "Top Customers" }, CardsOn(b, copyPage.PageId).Select(c => c.CardTitle));
            }
        }

        [Fact]
        public void DataSetCommands_ChangeAndDelete()
        {
            const string StockSummaryA = "3f2a1c40-0a11-4b6e-9c01-5a1e00000005", SalesEnrichedB = "7b9d2e60-0b22-4c7f-8d02-5a1e00001004";
            using (MelletraClient a = ModuleDriver.Sdk(A), b = ModuleDriver.Sdk(B))
            {
                // A card of its own on Inventory, made from "Stock on Hand".
                var definition = new UpdateCardKpiDefinition(a.Resources.GetEditCardAsync(None, "4005", null).Result.Definition) { Title = "CC Stock " + _tag };
                string cardId = a.Resources.CreateCardAsync(None, definition, null, null).Result.Id.ToString();
                // An earlier run may already have deleted this data set, so the expected result
                // for the delete row depends on whether it is there now.
                bool existed = b.DataSets.GetAsync(None).Result.Any(d => d.Id == SalesEnrichedB);
                List<string> results = Execute(
                    new[] { "TRUE", "changedataset", A, cardId, "", StockSummaryA, "" },
                    new[] { "TRUE", "changedataset", A, cardId, "", "no-such-" + _tag, "" },
                    new[] { "TRUE", "deletedataset", B, SalesEnrichedB, "", "", "" },
                    new[] { "TRUE", "deletedataset", A, "no-such-" + _tag, "", "", "" });

                Assert.Equal("Success - Card " + cardId + " now uses data set " + StockSummaryA + ".", results[0]);
                Assert.StartsWith("ERROR - ", results[1]);
                // The failed move ends by naming the card and the data set it did not move to.
                Assert.EndsWith("Card " + cardId + " was not moved to data set no-such-" + _tag + ".", results[1]);
                Assert.StartsWith(existed ? "Success - Data set" : "Error - ", results[2]);
                Assert.StartsWith("Error - ", results[3]);
                // The successful first row still stands after the failed second row.
                Assert.Equal(StockSummaryA, a.Resources.GetCardDataSetAsync(None, cardId).Result.Datasources.Single().Id);
                // Either way, the data set is absent from B afterwards.
                Assert.DoesNotContain(b.DataSets.GetAsync(None).Result, d => d.Id == SalesEnrichedB);
            }
        }

        /// <summary>
        /// Saves connections to both instances, writes the header and rows on Sheet1, clicks EXECUTE, presses
        /// Start and then Close on the progress dialog, and returns the Result column of Sheet1Output.
        /// </summary>
        private static List<string> Execute(params string[][] rows)
        {
            // Each call uses its own driver, disposed when the results have been read.
            using (var driver = new ModuleDriver())
            {
                ModuleDriver.SaveConnection(A);
                ModuleDriver.SaveConnection(B);
                string[] header = { "Active", "Command", "Source Domain", "Source Info", "Destination Domain", "Destination Info", "Options" };
                driver.Do(() =>
                {
                    Excel.Worksheet sheet = driver.Sheet();
                    // The header goes on row 1 and each command row below it; the index r becomes
                    // a 1-based Excel row through r + 1.
                    foreach (var row in new[] { header }.Concat(rows).Select((cells, r) => new { cells, r }))
                        for (int c = 0; c < row.cells.Length; c++)
                            ((Excel.Range)sheet.Cells[row.r + 1, c + 1]).Value = row.cells[c];
                });
                driver.RunProgress("ExecuteCommandsRibbonButton");
                // Skip(1) drops the output sheet's header, and r[0] is the first column of each
                // result row.
                return driver.Do(() => ModuleDriver.Rows(driver.Sheet("Sheet1Output")).Skip(1).Select(r => r[0]).ToList());
            }
        }

        /// <summary>
        /// A card is on the page when the last entry of its PageHeirarchy has that page's id. Cards
        /// with a null or empty PageHeirarchy are left out.
        /// </summary>
        private static List<CardSummary> CardsOn(MelletraClient client, long pageId) =>
            client.Resources.GetCardAdminSummaryAsync(None, 10000, 0).Result.CardAdminSummaries
                .Where(c => c.PageHeirarchy != null && c.PageHeirarchy.Count > 0 && c.PageHeirarchy.Last().PageId == pageId).ToList();
    }
}
