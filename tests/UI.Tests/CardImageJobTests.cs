/*
 * Exercises the card rendering helpers against one seeded page. The tests list the page's cards,
 * turn them into images with progress callbacks, and page table and SUMO rows across several
 * images. They also map page filters onto the datasets that have their columns, draw an app's page
 * from an SVG, and place overlays on a bitmap. Login builds a client for the fixed domain, Card
 * fetches one card of the page and wraps it with the page id, and CardFilters resolves the filters
 * that card gets. A card's ApplyFilters must be set before CardFilters is called, or the list
 * comes back empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Rendering.Utility;
using Melletra.DotNetCore.Rendering.Utility.Domain;
using SellaLor.Model.Resource;
using Xunit;

namespace UI.Tests
{
    /// <summary>
    /// Card images from the library, against the running stand-in at https://localhost:8443: page 3181 of
    /// seed-a holds a table card (4181, Sales), a chart (4182, Customers), a SUMO card (4183, Sales), a
    /// document (4184) and an app card (4185), under the page filters Region IN West,East (no dataset),
    /// Product NOT_IN Gizmo (no dataset) and Segment EQUALS Enterprise (Customers).
    /// </summary>
    public class CardImageJobTests
    {
        private const string Domain = "localhost:8443", Page = "3181";
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// Every card type except apps; passing this list leaves the app card 4185 without an
        /// image.
        /// </summary>
        private static readonly List<DataUtility.ValidCardTypes> AllButApps = new List<DataUtility.ValidCardTypes>
        {
            DataUtility.ValidCardTypes.ChartCard, DataUtility.ValidCardTypes.TableCard, DataUtility.ValidCardTypes.SumoCard, DataUtility.ValidCardTypes.DocCard,
        };

        /// <summary>
        /// The password parameter defaults to the account's working password.
        /// </summary>
        private static MitaLorClient Login(string password = "Passw0rd!") => new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(
            new MelletraConnection { Domain = Domain, Username = "admin@sylatra.example", Password = password });

        /// <summary>
        /// Single throws unless the page holds exactly one card with the id; ApplyFilters defaults
        /// to false, so callers pass true when they want filters.
        /// </summary>
        private static async Task<CardWithOwner> Card(MitaLorClient client, long id, bool applyFilters = false) =>
            new CardWithOwner((await DataUtility.GetCardsFromPage(None, Page, client)).Single(c => c.CardId == id)) { PageId = Page, ApplyFilters = applyFilters };

        /// <summary>
        /// The card is wrapped with no image only to carry it into the filter lookup; each call
        /// gets its own CancellationTokenSource.
        /// </summary>
        private static Task<List<Filter>> CardFilters(MitaLorClient client, CardWithOwner card) =>
            FilterUtility.GetDetailedCardFilters(new CardWithImage(card, null), client, new CancellationTokenSource());

        [Fact]
        public async Task CardImagesJob_RendersAPagesCardsUnderItsFilters()
        {
            using (var client = Login())
            {
                List<Card> cards = await DataUtility.GetCardsFromPage(None, Page, client);
                Assert.Equal(new long[] { 4181, 4182, 4183, 4184, 4185 }, cards.Select(c => c.CardId));
                List<Filter> pageFilters = FilterUtility.GetPageFilters(Page, true, client, new CancellationTokenSource());
                var messages = new List<string>();
                int steps = 0;
                // The first callback collects status messages and the second counts progress
                // steps; only the card types in AllButApps yield images.
                List<CardWithImage> images = await DataUtility.ConvertCardsToImages(None, cards, client, Domain, Page, pageFilters, AllButApps,
                    (message, state) => messages.Add(message), state => steps++);

                // Five steps for five cards although only four images come back: the app card
                // still counts a step and gets the last fetch message, but is left out of the
                // result.
                Assert.Equal(5, steps);
                Assert.Equal("Fetching card 'Store Locator'...", messages.Last());
                Assert.Equal(new long[] { 4181, 4182, 4183, 4184 }, images.Select(i => i.Card.CardId));
                Assert.All(images, i => Assert.False(i.Error));
                // The summaries are totals over the rows the card's filters leave: Revenue of West and East
                // without Gizmo, Lifetime Value of West and East Enterprise customers.
                Assert.Equal(new[] { "4,140", "223,000" }, images.Take(2).Select(i => i.CardImage.Summary.Value));
                // The chart image is 200 by 110; the whole-card image of the same card is 80
                // pixels taller.
                Assert.Equal(new Size(200, 110), images[1].CardImage.Image.Bitmap.Size);
                Assert.Equal(200, images[3].CardImage.Image.Bitmap.Width);
                Assert.Equal(new Size(200, 190), DataUtility.GetEntireCardImage(None, images[1]).EntireCardImage.Image.Bitmap.Size);

                // Without ApplyFilters a card gets no filters (see the filter test), so it is set
                // before asking for them.
                images[0].Card.ApplyFilters = true;
                TableData table = await DataUtility.GetTableData(None, images[0].Card, client, 400, 210, await CardFilters(client, images[0].Card));
                // Four rows remain after the filters; Data holds the rendered cells as markup,
                // hence the search for text between '>' and '<'.
                Assert.Equal(4, table.Length);
                Assert.Contains(">East<", table.Data[2]);
                Assert.Contains(">1,500<", table.Data[2]);

                List<Page> pages = await client.GetPagesAsync(None);
                Assert.Contains(pages, p => p.Id == Page);
                // Pages come back as a tree, and 3003 is found among the children of 3002.
                Assert.Contains(pages.Single(p => p.Id == "3002").Children, p => p.Id == "3003");

                // An unknown page id surfaces as an HttpRequestException whose message carries the
                // server's text.
                var missing = await Assert.ThrowsAsync<HttpRequestException>(() => DataUtility.GetCardsFromPage(None, "999999", client));
                Assert.Contains("Page not found", missing.Message);
            }
        }

        [Fact]
        public async Task TableAndSumoCards_GiveOneImagePerPageOfRows()
        {
            using (var client = Login())
            {
                // At a height of 64 a table image holds 128 / 32 = 4 rows; a SUMO image 128 / 24 - 2 = 3.
                CardWithOwner table = await Card(client, 4181), sumo = await Card(client, 4183);
                List<CardWithImage> all = await DataUtility.GetDetailedImage(None, table, client, 200, 64, new List<Filter>());
                // Offsets step by four, the rows per table image at this height, so three images
                // mean 9 to 12 rows unfiltered.
                Assert.Equal(new[] { 0, 4, 8 }, all.Select(i => i.TableOffset));
                Assert.Equal(new Size(400, 134), all[0].CardImage.Image.Bitmap.Size);
                // Four SUMO images of three rows each cover 10 to 12 rows.
                Assert.Equal(4, (await DataUtility.GetDetailedImage(None, sumo, client, 200, 64, new List<Filter>())).Count);

                table.ApplyFilters = sumo.ApplyFilters = true;
                // With the card's filters applied, the table fits in one image (at most four rows)
                // and the SUMO card in two (4 to 6 rows).
                Assert.Single(await DataUtility.GetDetailedImage(None, table, client, 200, 64, await CardFilters(client, table)));
                Assert.Equal(2, (await DataUtility.GetDetailedImage(None, sumo, client, 200, 64, await CardFilters(client, sumo))).Count);
            }
        }

        [Fact]
        public async Task PageFilters_ApplyToTheCardsWhoseDatasetsHaveTheirColumns()
        {
            using (var client = Login())
            {
                const string Sales = "3f2a1c40-0a11-4b6e-9c01-5a1e00000001", Customers = "3f2a1c40-0a11-4b6e-9c01-5a1e00000002";
                // One entry per filter column and dataset holding that column: Region is on both
                // datasets, Product only on Sales and Segment only on Customers.
                Assert.Equal(new[] { "Region " + Sales, "Region " + Customers, "Product " + Sales, "Segment " + Customers },
                    FilterUtility.GetDataSourcePageFilters(client, 3181).Select(f => f.Column + " " + f.DataSourceId));

                // Each card gets just the page filters its dataset has: Region and Product for the
                // Sales table, Region and Segment for the Customers chart.
                Assert.Equal(new[] { "Region", "Product" }, (await CardFilters(client, await Card(client, 4181, true))).Select(f => f.Column));
                Assert.Equal(new[] { "Region", "Segment" }, (await CardFilters(client, await Card(client, 4182, true))).Select(f => f.Column));
                // The document card has no dataset, so no filter applies; the table without
                // ApplyFilters gets none either, and page 3005 yields none.
                Assert.Empty(await CardFilters(client, await Card(client, 4184, true)));
                Assert.Empty(await CardFilters(client, await Card(client, 4181)));
                Assert.Empty(FilterUtility.GetPageFilters("3005", true, client, new CancellationTokenSource()));
            }
        }

        [Fact]
        public async Task SvgManipulation_DrawsAnAppsPageOnlyForAValidSignIn()
        {
            using (var client = Login())
            {
                string app = (await client.GetBadgeAsync("4185", None)).MelletraAppId;
                string url = $"https://{Domain}/apps/{app}";
                // A valid sign-in renders the app page at 400 by 210; a wrong password or an app
                // URL that does not exist returns null instead of throwing.
                Assert.Equal(new Size(400, 210), (await SvgManipulation.GetSvg(None, "Store Locator", url, Domain, "admin@sylatra.example", "Passw0rd!")).Size);
                Assert.Null(await SvgManipulation.GetSvg(None, "Store Locator", url, Domain, "admin@sylatra.example", "wrong"));
                Assert.Null(await SvgManipulation.GetSvg(None, "Store Locator", url + "x", Domain, "admin@sylatra.example", "Passw0rd!"));
            }
        }

        [Fact]
        public void OverlayPositions_StayInsideTheBackground()
        {
            var background = new Bitmap(200, 100);
            var icon = new Bitmap(20, 10);
            // Natural positions keep the icon flush inside: right edge at 200 - 20 = 180 and top
            // at 0; centred at ((200 - 20) / 2, (100 - 10) / 2) = (90, 45).
            Assert.Equal(new Point(180, 0), new NaturalPosition(HorizontalPosition.Right, VerticalPosition.Top).GetPoint(background, icon));
            Assert.Equal(new Point(90, 45), new NaturalPosition(HorizontalPosition.Center, VerticalPosition.Middle).GetPoint(background, icon));
            // Point positions are clamped so the icon stays inside: 500 becomes the largest origin
            // (180, 90), and negatives become 0.
            Assert.Equal(new Point(180, 90), new PointPosition(500, 500).GetPoint(background, icon));
            Assert.Equal(new Point(0, 0), new PointPosition(-5, -5).GetPoint(background, icon));

            var offset = new OffsetPosition();
            // Offsets are measured from the named edges: right 125 gives x = 200 - 20 - 125 = 55,
            // and bottom 0 gives y = 100 - 10 = 90.
            offset.Bottom(0);
            offset.Right(125);
            Assert.Equal(new Point(55, 90), offset.GetPoint(background, icon));
            // Setting left and top afterwards takes precedence over the earlier right and bottom,
            // giving (7, 3) directly.
            offset.Left(7);
            offset.Top(3);
            Assert.Equal(new Point(7, 3), offset.GetPoint(background, icon));

            // The filter icon is drawn on a new bitmap of the same size; the background passed in
            // is not returned.
            Bitmap marked = ImageUtility.AddCardFilterIcon(background);
            Assert.NotSame(background, marked);
            Assert.Equal(background.Size, marked.Size);
        }
    }
}
