/*
 * Fetches and changes cards, pages and badges through the shared client, and turns rendered card
 * images into bitmaps. Every public method that sends a request first raises a progress message
 * and awaits the client's authentication, then fills a URL template from its arguments; lists of
 * ids are joined with commas. The chart-image overloads only build a request body and hand it to
 * one private method, which authenticates, posts and decodes the returned Base64 image. Table
 * renders send either a size by name in the body or a pixel width and height in the URL.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Resource;
using SellaLor.Model.Resource.cardkpi;
using SellaLor.Model.Resource.Request;

namespace SellaLor.Manager
{
    /// <summary>
    /// Cards, pages, badges and their images (/api/content/...).
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Named render sizes; sent by name in the request's "size".
        /// </summary>
        public enum ImageSize
        {
            /// <summary>
            /// This is the only size defined; ToString sends it as the literal name "TINY".
            /// </summary>
            TINY
        }

        /// <summary>
        /// The shared client holds the credential headers and does all the HTTP work.
        /// </summary>
        private readonly MelletraClient _client;

        internal ResourceManager(MelletraClient client)
        {
            _client = client;
        }

        #region Cards

        /// <summary>
        /// Takes numeric ids; the overload that takes string ids also selects which parts come
        /// back.
        /// </summary>
        public async Task<List<Card>> GetCardsAsync(CancellationToken cancelToken, List<long> cardIds)
        {
            _client.RaiseRequestProgress("Requesting cards.");
            // Awaited before the request so the credential header is set; an authentication
            // failure throws before any card request is sent.
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Ids are joined with commas; for example, 3, 17 and 42 give "3,17,42", and an empty
            // list gives an empty segment.
            return await _client.GetAsync<List<Card>>(cancelToken, string.Format(InternalConstants.CardsGet, string.Join(",", cardIds)));
        }

        /// <summary>
        /// The parts are sent in lower case, e.g. "datasources_v2,metadata,properties".
        /// </summary>
        public async Task<List<Card>> GetCardsAsync(CancellationToken cancelToken, List<string> cardIds, List<Card.Part> parts)
        {
            _client.RaiseRequestProgress("Requesting cards.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Each part's enum name is lower-cased with the invariant culture, so the result does
            // not depend on the user's locale.
            var partList = string.Join(",", parts.Select(p => p.ToString().ToLowerInvariant()));
            return await _client.GetAsync<List<Card>>(cancelToken, string.Format(InternalConstants.CardsGetGeneric, string.Join(",", cardIds), partList));
        }

        public async Task<List<PublicationGroupCard>> GetCardsFromPublicationGroupAsync(CancellationToken cancelToken, List<string> cardIds)
        {
            _client.RaiseRequestProgress("Requesting publication group cards.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Takes string ids and comma-joins them the same way as the parts overload of
            // GetCardsAsync.
            return await _client.GetAsync<List<PublicationGroupCard>>(cancelToken, string.Format(InternalConstants.CardsFromPublicationGroupGet, string.Join(",", cardIds)));
        }

        public async Task<List<CardDataSources>> GetCardsDataSourcesAsync(CancellationToken cancelToken, List<long> cardIds)
        {
            _client.RaiseRequestProgress("Requesting card data sources.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.GetAsync<List<CardDataSources>>(cancelToken, string.Format(InternalConstants.CardsDataSourcesGet, string.Join(",", cardIds)));
        }

        public async Task<CardWithDataset> GetCardDataSetAsync(CancellationToken cancelToken, string cardId)
        {
            _client.RaiseRequestProgress("Requesting card data set.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The card id fills the template as given, with no escaping.
            return await _client.GetAsync<CardWithDataset>(cancelToken, string.Format(InternalConstants.CardGetDataSet, cardId));
        }

        public async Task<CardAdminSummary> GetCardAdminSummaryAsync(CancellationToken cancelToken, int limit, int offset)
        {
            _client.RaiseRequestProgress("Requesting card admin summary.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // limit and offset go into the URL as given; nothing here checks their range.
            return await _client.GetAsync<CardAdminSummary>(cancelToken, string.Format(InternalConstants.CardAdminSummary, limit, offset));
        }

        public async Task AllowTableDrillAsync(CancellationToken cancelToken, string cardId, bool allowTableDrill)
        {
            _client.RaiseRequestProgress("Updating table drill of card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The flag travels in an AllowTableDrillRequest body, sent by PUT to the card's update
            // URL.
            await _client.PutAsync(cancelToken, string.Format(InternalConstants.CardUpdateUrl, cardId), new AllowTableDrillRequest(allowTableDrill));
        }

        #endregion

        #region Card edit

        /// <summary>
        /// The kpi definition of a card to edit; with no card id, a new card's definition on the
        /// data set.
        /// </summary>
        public async Task<CardEditResponse> GetEditCardAsync(CancellationToken cancelToken, string cardId, string datasetId)
        {
            _client.RaiseRequestProgress("Requesting card definition.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The body is an anonymous object with the names urn and dataSourceId; a null cardId
            // leaves urn null.
            return await _client.PostAsync<CardEditResponse>(cancelToken, InternalConstants.CardKpiEditUrl,
                new { urn = cardId, dataSourceId = datasetId });
        }

        /// <summary>
        /// Creates the card on the page (pageId) or as a drill card under parentUrn.
        /// </summary>
        public async Task<CardEditResponse> CreateCardAsync(CancellationToken cancelToken, UpdateCardKpiDefinition definition, long? parentUrn, long? pageId)
        {
            _client.RaiseRequestProgress("Creating card.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Query parameters are gathered in a fixed order, pageId before parentUrn, and only
            // for values that are present.
            var query = new List<string>();
            if (pageId.HasValue) query.Add("pageId=" + pageId.Value);
            if (parentUrn.HasValue) query.Add("parentUrn=" + parentUrn.Value);
            // Formatting the template with an empty id and trimming any trailing slashes leaves
            // the address without an id. The query is added only when it is non-empty: pageId 12
            // and parentUrn 7 give "?pageId=12&parentUrn=7", pageId 12 alone gives "?pageId=12",
            // and with neither there is no "?" at all.
            var url = string.Format(InternalConstants.CardKpiUrl, string.Empty).TrimEnd('/')
                      + (query.Count > 0 ? "?" + string.Join("&", query) : string.Empty);
            return await _client.PostAsync<CardEditResponse>(cancelToken, url, definition);
        }

        public async Task<CardEditResponse> UpdateCardAsync(CancellationToken cancelToken, UpdateCardKpiDefinition definition, string urn)
        {
            _client.RaiseRequestProgress("Updating card {0}.", urn);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Unlike creation, here the urn fills the template's id slot, and the definition is
            // the PUT body.
            return await _client.PutAsync<CardEditResponse>(cancelToken, string.Format(InternalConstants.CardKpiUrl, urn), definition);
        }

        #endregion

        #region Card images, badges and tables

        public async Task<CardImage> GetChartCardFilteredImageAsync(CancellationToken cancelToken, string cardId, long width, long height, List<Filter> filters)
        {
            // A null filter list becomes an empty one, so the body always carries a list; width
            // and height go in the body.
            var request = new ImageMapRequest { Width = width, Height = height, Filters = filters ?? new List<Filter>() };
            return await GetChartCardImageAsync(cancelToken, cardId, request);
        }

        public async Task<CardImage> GetChartCardFilteredImageAsync(CancellationToken cancelToken, string cardId, ImageSize size, List<Filter> filters)
        {
            // Here the size travels by name instead of as pixel dimensions.
            var request = new ImageMapSizeRequest { Size = size.ToString(), Filters = filters ?? new List<Filter>() };
            return await GetChartCardImageAsync(cancelToken, cardId, request);
        }

        /// <summary>
        /// Both image overloads end here, so authentication and decoding happen in one place.
        /// </summary>
        private async Task<CardImage> GetChartCardImageAsync(CancellationToken cancelToken, string cardId, ImageMapAndFilterRequest request)
        {
            _client.RaiseRequestProgress("Requesting image of card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            var cardImage = await _client.PostAsync<CardImage>(cancelToken, string.Format(InternalConstants.ChartCardAsFilteredImage, cardId), request);
            // If the reply is null, or its Image or Data is missing, decoding is skipped, and the
            // CardImage (or null) is returned with Bitmap unset.
            if (cardImage?.Image?.Data != null)
            {
                // GDI+ needs the stream for the bitmap's lifetime, so it is not disposed.
                cardImage.Image.Bitmap = (Bitmap)Image.FromStream(new MemoryStream(Convert.FromBase64String(cardImage.Image.Data)));
            }
            return cardImage;
        }

        /// <summary>
        /// First page of a document card as a PNG, size pixels wide. The caller disposes it.
        /// </summary>
        public async Task<Bitmap> GetDocCardImageAsync(CancellationToken cancelToken, string cardId, long size)
        {
            _client.RaiseRequestProgress("Requesting document card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The literal "card" fills the template's first slot, followed by the card id and the
            // requested width.
            return await _client.GetBitmapAsync(cancelToken, string.Format(InternalConstants.DocCardAsImage, "card", cardId, size));
        }

        /// <summary>
        /// This method raises progress and authenticates itself, because it posts directly rather
        /// than through the shared image method.
        /// </summary>
        public async Task<HtmlWithSummary> GetTableCardFilteredAsHtmlAsync(CancellationToken cancelToken, string cardId, ImageSize size, List<Filter> filters)
        {
            _client.RaiseRequestProgress("Requesting table of card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The body has the same shape as the named-size image request; a null filter list is
            // sent as empty.
            var request = new ImageMapSizeRequest { Size = size.ToString(), Filters = filters ?? new List<Filter>() };
            return await _client.PostAsync<HtmlWithSummary>(cancelToken, string.Format(InternalConstants.TableCardAsHtmlV2, cardId), request);
        }

        public async Task<HtmlWithSummary> GetTableCardFilteredAsHtmlAsync(CancellationToken cancelToken, string cardId, long width, long height, List<Filter> filters)
        {
            _client.RaiseRequestProgress("Requesting table of card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Only the filters go in the body; width and height are placed in the URL instead,
            // unlike the pixel-size image request.
            var request = new ImageMapAndFilterRequest { Filters = filters ?? new List<Filter>() };
            return await _client.PostAsync<HtmlWithSummary>(cancelToken, string.Format(InternalConstants.TableCardAsHtmlWithSizeV2, cardId, width, height), request);
        }

        public async Task<SummaryValue> GetTableCardSummaryAsync(CancellationToken cancelToken, string cardId, List<Filter> filters)
        {
            _client.RaiseRequestProgress("Requesting summary of card {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // A null filter list becomes empty here as well.
            var request = new ImageMapAndFilterRequest { Filters = filters ?? new List<Filter>() };
            return await _client.PostAsync<SummaryValue>(cancelToken, string.Format(InternalConstants.RenderTableCardSummary, cardId), request);
        }

        public async Task<BadgeDetails> GetBadgeAsync(CancellationToken cancelToken, string cardId)
        {
            _client.RaiseRequestProgress("Requesting badge {0}.", cardId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.GetAsync<BadgeDetails>(cancelToken, string.Format(InternalConstants.BadgeUrl, cardId));
        }

        public async Task<List<Badge>> GetBadgesAsync(CancellationToken cancelToken, params string[] cardIds)
        {
            _client.RaiseRequestProgress("Requesting badges.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Because of params, the method can be called with no ids, which gives an empty id
            // segment in the URL; ids are comma-joined as for cards.
            return await _client.GetAsync<List<Badge>>(cancelToken, string.Format(InternalConstants.BadgesUrl, string.Join(",", cardIds)));
        }

        #endregion

        #region Pages

        public async Task<List<Page>> GetPagesAsync(CancellationToken cancelToken)
        {
            _client.RaiseRequestProgress("Requesting pages.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            var navigation = await _client.GetAsync<Navigation>(cancelToken, InternalConstants.PagesUrl);
            // A null navigation reply gives null, not an empty list, so callers must check for
            // null.
            return navigation?.Pages;
        }

        public async Task<PublicationGroupSummary> GetPublicationGroupSummaryAsync(CancellationToken cancelToken, string publicationGroupId)
        {
            _client.RaiseRequestProgress("Requesting page {0}.", publicationGroupId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The page id is a string here, unlike the long ids of the other page methods.
            return await _client.GetAsync<PublicationGroupSummary>(cancelToken, string.Format(InternalConstants.PublicationGroupSummaryUrl, publicationGroupId));
        }

        public async Task<PageAdminSummary> GetPageAdminSummaryAsync(CancellationToken cancelToken, int limit, int offset)
        {
            _client.RaiseRequestProgress("Requesting page admin summary.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // limit and offset go into the URL as given, as for the card admin summary.
            return await _client.GetAsync<PageAdminSummary>(cancelToken, string.Format(InternalConstants.PageAdminSummary, limit, offset));
        }

        public async Task<Filters> GetPageFiltersAsync(CancellationToken cancelToken, long pageId)
        {
            _client.RaiseRequestProgress("Requesting filters of page {0}.", pageId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.GetAsync<Filters>(cancelToken, string.Format(InternalConstants.PageFiltersUrl, pageId));
        }

        public async Task<ResourceAccess> GetPageAccessAsync(CancellationToken cancelToken, long pageId)
        {
            _client.RaiseRequestProgress("Requesting access of page {0}.", pageId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.GetAsync<ResourceAccess>(cancelToken, string.Format(InternalConstants.PageAccessUrl, pageId));
        }

        /// <summary>
        /// Creates a page, under parentPageId when given.
        /// </summary>
        public async Task<Page> CreatePageAsync(CancellationToken cancelToken, string title, long? parentPageId)
        {
            // The title is used only in the progress text and the body; nothing checks it for null
            // or empty.
            _client.RaiseRequestProgress("Creating page '{0}'.", title);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Only the title and parent are set; a null parentPageId leaves ParentPageId null.
            return await _client.PostAsync<Page>(cancelToken, InternalConstants.PagesCreationUrl,
                new Page { Title = title, ParentPageId = parentPageId });
        }

        /// <summary>
        /// Makes a sub-page a top-level page; returns the page id.
        /// </summary>
        public async Task<long> PromotePageAsync(CancellationToken cancelToken, long pageId)
        {
            _client.RaiseRequestProgress("Promoting page {0}.", pageId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The PUT has no body, and the server's reply is read as the page id.
            return await _client.PutAsync<long>(cancelToken, string.Format(InternalConstants.PagePromotionUrl, pageId), null);
        }

        /// <summary>
        /// Moves the page under parentPageId; returns the page id.
        /// </summary>
        public async Task<long> DemotePageAsync(CancellationToken cancelToken, long pageId, long parentPageId)
        {
            _client.RaiseRequestProgress("Moving page {0} under page {1}.", pageId, parentPageId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Both ids fill the template; the PUT has no body, and the reply is read as the page
            // id.
            return await _client.PutAsync<long>(cancelToken, string.Format(InternalConstants.PageDemotionUrl, pageId, parentPageId), null);
        }

        #endregion
    }
}
