// The library example: the start of the library jobs, the public calls of the SDK (006),
// Connections (001), Rendering (002) and Utility (004) that the add-in never makes.
// It builds the connection and the client the way the add-in does (a MelletraConnection, 001's
// ClientProvider with MitaLorAuthProvider, a MitaLorClient), runs one job on the inputs given and
// prints what came back. Run it against the service's stand-in (scripts/start.sh --servers-only).
// Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]   (the JOB names: README)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Rendering.Utility;
using Melletra.DotNetCore.Rendering.Utility.Domain;
using Melletra.DotNetCore.Utility;
using SellaLor.Model.Data;
using SellaLor.Model.Resource;

namespace LibraryExample
{
    internal static class Program
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private static MelletraConnection _connection;
        private static MitaLorClient _client;

        /// <summary>
        /// Runs the job whose method is named JOB (any case) with the inputs after it; a failed call
        /// prints the library's own error and exits with 1.
        /// </summary>
        private static int Main(string[] args)
        {
            MethodInfo job = args.Length < 4 ? null : typeof(Program).GetMethod(args[3], BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (job == null || job.ReturnType != typeof(Task) || job.Name == nameof(Main))
            {
                Console.Error.WriteLine("Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]");
                return 2;
            }

            _connection = new MelletraConnection { Domain = args[0], Username = args[1], Password = args[2] };
            using (_client = new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(_connection))
            {
                try
                {
                    ((Task)job.Invoke(null, new object[] { args.Skip(4).ToArray() })).GetAwaiter().GetResult();
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Error: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                    return 1;
                }
            }
        }

        // ---- jobs: one short method each, named as the README lists them ----

        // jobs 23-24: card images (002), utility helpers (004)

        /// <summary>
        /// 23: PAGE_ID [FOLDER]. The page's cards to images under the page's filters (the progress
        /// callbacks printed), then per card its filters, detailed images, whole-card image and table
        /// or SUMO data; the badges, app cards through SvgManipulation, the pages navigation, and the
        /// filter icon and watermark overlaid on the first image. Writes each image as a PNG in FOLDER.
        /// </summary>
        private static async Task CardImages(string[] inputs)
        {
            string pageId = inputs[0], folder = inputs.Length > 1 ? inputs[1] : ".";
            Directory.CreateDirectory(folder);
            void Save(Bitmap bitmap, string name)
            {
                string path = Path.Combine(folder, name + ".png");
                bitmap.Save(path, ImageFormat.Png);
                Console.WriteLine($"    {path}: {bitmap.Width}x{bitmap.Height}");
            }
            string Show(IEnumerable<Filter> filters) => string.Join("; ", filters.Select(f => $"{f.Column} {f.Operand} {string.Join(",", f.Values)} ({f.DataSourceId})"));

            List<Card> cards = await DataUtility.GetCardsFromPage(None, pageId, _client);
            if (cards == null)
            {
                Console.WriteLine("No cards on page " + pageId);
                return;
            }
            List<Filter> pageFilters = FilterUtility.GetPageFilters(pageId, true, _client, new CancellationTokenSource());
            Console.WriteLine("Page filters: " + Show(pageFilters));
            var allowed = Enum.GetValues(typeof(DataUtility.ValidCardTypes)).Cast<DataUtility.ValidCardTypes>().Where(t => t != DataUtility.ValidCardTypes.MelletraApps).ToList();
            int done = 0;
            List<CardWithImage> images = DataUtility.GetEntireCardImages(None, await DataUtility.ConvertCardsToImages(None, cards, _client, _connection.Domain, pageId,
                pageFilters, allowed, (message, state) => Console.WriteLine(message), state => Console.WriteLine($"  {++done} of {cards.Count}")));
            foreach (CardWithImage image in images)
            {
                CardWithOwner card = image.Card;
                Console.WriteLine($"Card {card.CardId} '{card.Title}' ({DataUtility.GetValidCardType(card, allowed)}): error {image.Error}, summary {image.CardImage?.Summary?.Value} {image.CardImage?.Summary?.Label}");
                if (image.Error) continue;
                Save(image.CardImage.Image.Bitmap, $"card-{card.CardId}");
                if (image.EntireCardImage != null) Save(image.EntireCardImage.Image.Bitmap, $"card-{card.CardId}-entire");
                card.ApplyFilters = true;
                List<Filter> cardFilters = await FilterUtility.GetDetailedCardFilters(image, _client, new CancellationTokenSource());
                Console.WriteLine("  card filters: " + Show(cardFilters));
                foreach (CardWithImage detail in await DataUtility.GetDetailedImage(None, image, _client, 400, 210, cardFilters))
                    Save(detail.CardImage.Image.Bitmap, $"card-{card.CardId}-detail-{detail.TableOffset}");
                TableData data = DataUtility.IsTableCard(card) ? await DataUtility.GetTableData(None, card, _client, 400, 210, cardFilters)
                    : DataUtility.IsSumoCard(card) ? await DataUtility.GetSumoData(None, card, _client, 400, 210, cardFilters) : null;
                if (data != null) Console.WriteLine($"  table data: {data.Length} rows, {data.NumberOfRowsPerPage} a page, {data.TotalNumberOfPages} pages, owner '{card.OwnerName}'");
            }

            foreach (Badge badge in await _client.GetBadgesAsync(None, cards.Select(c => c.CardId.ToString()).ToArray()))
                Console.WriteLine($"Badge {badge.Id}: " + string.Join("; ", badge.Subscriptions.Select(s => $"{s.ComponentName} on {s.DataSourceName} {s.JsonQuery}")));
            foreach (Card app in cards.Where(c => c.Type == DataUtility.MelletraApp))
            {
                BadgeDetails details = await _client.GetBadgeAsync(app.CardId.ToString(), None);
                Console.WriteLine($"App card {app.CardId} '{app.Title}': app {details.MelletraAppId}");
                Bitmap page = await SvgManipulation.GetSvg(None, app.Title, $"https://{_connection.Domain}/apps/{details.MelletraAppId}", _connection.Domain, _connection.Username, _connection.Password);
                if (page != null) Save(page, $"card-{app.CardId}-app");
            }
            void Tree(IEnumerable<Page> pages, string indent)
            {
                foreach (Page page in pages ?? new List<Page>())
                {
                    Console.WriteLine($"{indent}{page.Id} {page.Title}");
                    Tree(page.Children, indent + "  ");
                }
            }
            Console.WriteLine("Pages:");
            Tree(await _client.GetPagesAsync(None), "  ");

            Bitmap first = images.First(i => !i.Error).CardImage.Image.Bitmap;
            Console.WriteLine("Overlays:");
            Save(ImageUtility.AddCardFilterIcon(first), "overlay-card-filter-icon");
            Save(ImageUtility.AddFilterIcon(ImageUtility.AddMelletraWatermark(first, "Page " + pageId), new PointPosition(4, 4), 24), "overlay-watermark-footer");
            Save(ImageUtility.AddFilterIcon(ImageUtility.ScaleImage(first, 300, 300), new NaturalPosition(HorizontalPosition.Center, VerticalPosition.Middle), 40), "overlay-centre");
        }

        /// <summary>
        /// 24: COLUMN LOCATION TEXT NAME KEY [VALUES...]. A detailed column name ("Revenue (DOUBLE)") to its
        /// name and type and back; a cell location ("AB:5") to column and row numbers and the column
        /// letters back; TEXT split at commas outside double quotes; a control's index from NAME
        /// ("cell_12"); VALUES saved under KEY in the settings file and read back; and the split pieces
        /// in a TimestampCache, read with and without expiry.
        /// </summary>
        private static Task Utility(string[] inputs)
        {
            string simple = ColumnUtilities.GetSimpleColumnName(inputs[0]), type = ColumnUtilities.GetColumnType(inputs[0]);
            bool known = ColumnUtilities.IsColumnType(type);
            Console.WriteLine($"Column '{inputs[0]}': name '{simple}', type '{type}' (a column type: {known}), back: '{(known ? ColumnUtilities.GetDetailedColumnName(simple, (DataType)Enum.Parse(typeof(DataType), type)) : ColumnUtilities.GetDetailedColumnName(simple, type))}'");
            Tuple<int, int> cell = LocationUtilities.ConvertLocation(inputs[1]);
            Console.WriteLine($"Location '{inputs[1]}': column {cell.Item1} ('{LocationUtilities.GetExcelColumnName(cell.Item1)}'), row {cell.Item2}");
            string[] pieces = StringUtilities.Split(inputs[2], ',', '"');
            Console.WriteLine($"Split: {pieces.Length} pieces: " + string.Join(" | ", pieces));
            Console.WriteLine($"Index of '{inputs[3]}': {TableLayoutUtilities.GetIndexFromName(inputs[3])}");

            SettingsFile settings = SettingsFile.GetInstance();
            settings.SaveSettings(inputs[4], inputs.Skip(5).ToList());
            Console.WriteLine($"Setting '{inputs[4]}' in {Path.Combine(Directory.GetCurrentDirectory(), SettingsFile.FileName)}: '{settings.GetSetting(inputs[4])}', values: " + string.Join(" | ", settings.GetSettings(inputs[4])));

            var cache = new TimestampCache<int, string>(15);
            var expired = new TimestampCache<int, string>(0);
            for (int i = 0; i < pieces.Length; i++)
            {
                cache.AddOrUpdate(i, pieces[i]);
                expired.AddOrUpdate(i, pieces[i]);
            }
            Console.WriteLine($"TimestampCache: {cache.Count} entries; 15 minutes: {(cache.TryGetPlainValue(0, out string value) ? value : "(expired)")}; " +
                $"0 minutes: {(expired.TryGetPlainValue(0, out value) ? value : "(expired)")}, without expiry: {(expired.TryGetPlainValueWithoutExpiry(0, out value) ? value : "(none)")}");
            return Task.CompletedTask;
        }
    }
}
