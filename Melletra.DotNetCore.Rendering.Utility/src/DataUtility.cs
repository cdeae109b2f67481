using SellaLor;
using SellaLor.Auth;
using SellaLor.Client;
using SellaLor.Manager;
using SellaLor.Model;
using SellaLor.Model.Data;
using SellaLor.Model.DataSource;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using SellaLor.Utils;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Rendering.Utility.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using TheArtOfDev.HtmlRenderer.WinForms;
using Bitmap = System.Drawing.Bitmap;

namespace Melletra.DotNetCore.Rendering.Utility
{
    public static class DataUtility
    {
        #region Enums
        public enum ValidCardTypes
        {
            ChartCard,
            ImageCard,
            DocCard,
            TableCard,
            SumoCard,
            MelletraApps,
            Invalid
        }
        #endregion

        #region Constants
        public static readonly string ChartCardType = "kpi";
        public static readonly string DocCardType = "document";
        public static readonly string ImageCardType
            = "image";
        public static readonly string TableCardSubType = "badge_table";
        public static readonly string HeatTableCardSubType = "badge_heatmap_table";

        /// The string name for a Sumo card
        public static readonly string SumoCardType = "supertable";

        /// The string name for a Melletra app card
        public static readonly string MelletraApp = "domoapp";

        private static readonly int version2 = 2;
        private static readonly string tableCardFooter = "Page {0} of {1}";
        private static readonly string badRequestErrorMessage
            = "Response status code does not indicate success: 400 (Bad Request).";
        private static readonly string melletraAppUrl = "https://{0}.{1}?userId={2}&userEmail={3}&userName={4}&customer={5}&locale={6}&environment={7}&platform=desktop";
        private static readonly string sumoFooter = @"</table><div class=""centerview-html-block corda-html-block""></div></div></div></html>";
        private static readonly float imageEnlargementSize = 1.5f;
        private static readonly int pixelsPerRow = 32;
        #endregion

        #region Static Utility Methods
        public static async Task<List<Card>> GetCardsFromPage(CancellationToken token, string pageId, MitaLorClient melletraClient)
        {
            List<Card> cards = null;

            //see if the page id is a number (a Bank page)
            int bankId;
            // A page id that parses as a number is a bank page. Any other text is looked up as a
            // publication group.
            if (int.TryParse(pageId, out bankId))
            {
                cards = await melletraClient.GetCardsOnPageAsync(bankId, token);
            }
            //not a bank page, so see if it's a publication page
            else
            {
                PublicationGroupSummary pubs = await melletraClient.GetPublicationGroupSummaryAsync(pageId, token);
                if (pubs != null)
                {
                    List<string> pubCardIds = pubs.Cards.Select(c => c.Id).ToList();

                    // Publication cards are fetched in one call for all the ids in the group. Null
                    // entries are dropped when converting, and an empty result leaves cards as
                    // null.
                    List<PublicationGroupCard> pubCards = await melletraClient.GetCardsFromPublicationGroupAsync(pubCardIds, token);

                    //convert the publication group cards to cards
                    if(pubCards != null && pubCards.Count > 0)
                    {
                        cards = new List<Card>(pubCards.Count);
                        foreach(PublicationGroupCard pubCard in pubCards)
                        {
                            Card card = PubCardToCard(pubCard);
                            if(card != null)
                            {
                                cards.Add(card);
                            }
                        }
                    }
                }
            }           

            // This returns null, not an empty list, when the publication group is missing or has
            // no cards.
            return cards;
        }

        /// <summary>
        /// This function attempts to convert a card to an image
        /// </summary>
        /// <param name="card">The card to convert</param>
        /// <param name="domain">The domain of the Melletra instance</param>
        /// <param name="pageId">The ID of the page (not the bank id)</param>
        /// <param name="pageFilters">The page filters to use in converting the card to an image</param>
        /// <returns>The image of card that was passed in.  This card could be a table card, a DOC card or a chart. If the card is not supported, then it returns null</returns>
        public static async Task<CardWithImage> ConvertCardToImages(CancellationToken token, Card card,
            MitaLorClient melletraClient, string domain, string pageId, IEnumerable<Filter> pageFilters,
            List<ValidCardTypes> allowedCardTypes,
            Action<string, object> updateProgressBar = null, Action<object> incrementProgressBar = null, object objectToPassToProgressBar = null)
        {

            // A cancelled request returns null, and the caller skips it, so no entry is added for
            // that card.
            if (token.IsCancellationRequested)
            {
                return null;
            }
            // Both progress callbacks are optional and are called once per card before it is
            // fetched, so a skipped or failed card still advances the bar.
            if (updateProgressBar != null)
            {
                updateProgressBar(string.Format("Fetching card '{0}'...", card.Title), objectToPassToProgressBar);
            }
            if (incrementProgressBar != null)
            {
                incrementProgressBar(objectToPassToProgressBar);
            }

            CardWithImage retCard = null;
            try
            {
                // A positive numeric id is used when present. Otherwise the URN is used, which is
                // the case for publication cards, since PubCardToCard sets CardId to 0.
                string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;
                ValidCardTypes cardType = GetValidCardType(card, allowedCardTypes);
                // Types that are not allowed, or not recognised, fall through with retCard left
                // null. ConvertCardsToImages then leaves the card out.
                if (cardType != ValidCardTypes.Invalid)
                {
                    if (cardType == ValidCardTypes.TableCard)
                    {
                        retCard = await GetTableCardWithImage(token, card, melletraClient, pageFilters.ToList());
                    }
                    else if (cardType == ValidCardTypes.ChartCard)
                    {
                        // The filters are fetched at the TINY size, which is the on-page image for
                        // the card.
                        List<Filter> validFilters = pageFilters.ToList() ?? new List<Filter>();
                        CardImage cardImage = await melletraClient.GetChartCardFilteredImageAsync(cardId, ResourceManager.ImageSize.TINY, validFilters, token);

                        if (cardImage != null)
                        {
                            CardWithOwner cardWithOwner = new CardWithOwner(card);
                            retCard = new CardWithImage(cardWithOwner, cardImage);
                        }
                    }
                    else if (cardType == ValidCardTypes.DocCard)
                    {
                        // Document cards are fetched at 200 pixels for the on-page image.
                        retCard = await GetDocCardWithImage(token, card, melletraClient, 200);
                    }
                    else if (cardType == ValidCardTypes.SumoCard)
                    {
                        retCard = await GetSummarySumoCardWithImage(token, card, melletraClient, pageFilters.ToList());
                    }
                    else if (cardType == ValidCardTypes.MelletraApps && melletraClient.Authentication is MelletraUsernameAuth)
                    {
                        //only get this if we're allowed to and if we're logged in via user
                        //we need the user email
                        retCard = await GetDefaultMelletraAppImage(token, card, melletraClient);
                    }
                }

                ////the order here is important
                if (retCard != null)
                {
                    // These identity and location fields are copied onto the result because the
                    // fetched card object may not carry them. They must be set before the result
                    // is returned as a good fetch.
                    retCard.Card.CardId = card.CardId;
                    retCard.Card.Urn = card.Urn;
                    retCard.Card.Domain = domain;
                    retCard.Card.PageId = pageId;

                    // A card whose image came back without a bitmap is still returned, just
                    // without a watermark.
                    if (retCard.CardImage.Image != null && retCard.CardImage.Image.Bitmap != null)
                    {
                        //MelletraApps are secure and the watermark can't capture it
                        //so don't watermark them.
                        //Note: if we ever decide we're going to allow other images to not watermark
                        //      images added, then this logic needs to change
                        if (!card.Type.Equals(MelletraApp, StringComparison.CurrentCultureIgnoreCase))
                        {
                            //add our melletra watermark
                            retCard.CardImage.Image.Bitmap = ImageUtility.AddMelletraWatermark(retCard.CardImage.Image.Bitmap);
                        }
                    }

                    //so we know that the card was fetched okay
                    retCard.Error = false;
                }
            }
            catch (Exception)
            {
                // When an exception is thrown, a placeholder is returned with Error set, so the
                // caller can show that the card failed. If retCard was already built when the
                // exception came, it is returned as it was.
                if (retCard == null)
                {
                    retCard = new CardWithImage();
                    retCard.Card = new CardWithOwner(card);
                    retCard.Error = true;
                }
            }

            return retCard;
        }

        /// <summary>
        /// This function attempts to convert cards into a list of cards with images showing their data
        /// </summary>
        /// <param name="cards">The cards</param>
        /// <param name="melletraClient">The melletra client to run your queries on</param>
        /// <param name="allowedCardTypes">The values showing what card types are allowed</param>
        /// <param name="updateProgressBar">The function to call with a message decribing what we're currently doing</param>
        /// <param name="incrementProgressBar">The function to call when we're done with one item</param>
        /// <param name="objectToPassToProgressBar">The object to pass into either of the progress bar objects</param>
        /// <returns>A list of cards showing the images that show the graphical representation of the data on the page</returns>
        [Obsolete("ConvertCardsToImages() should now be called with a list of page filters")]
        public static async Task<List<CardWithImage>> ConvertCardsToImages(CancellationToken token, List<Card> cards,
            MitaLorClient melletraClient, string domain, string pageId, bool applyPageFilters,
            List<ValidCardTypes> allowedCardTypes,
            Action<string, object> updateProgressBar = null, Action<object> incrementProgressBar = null, object objectToPassToProgressBar = null)
        {

            return await ConvertCardsToImages(token, cards, melletraClient,
                domain, pageId, new List<Filter>(), allowedCardTypes, updateProgressBar,
                incrementProgressBar, objectToPassToProgressBar);
        }

        /// <summary>
        /// This function attempts to convert cards into a list of cards with images showing their data
        /// </summary>
        /// <param name="cards">The cards</param>
        /// <param name="melletraClient">The melletra client to run your queries on</param>
        /// <param name="pageFilters">The page filters to apply when fetching the card images</param>
        /// <param name="allowedCardTypes">The values showing what card types are allowed</param>
        /// <param name="updateProgressBar">The function to call with a message decribing what we're currently doing</param>
        /// <param name="incrementProgressBar">The function to call when we're done with one item</param>
        /// <param name="objectToPassToProgressBar">The object to pass into either of the progress bar objects</param>
        /// <returns>A list of cards showing the images that show the graphical representation of the data on the page</returns>
        public static async Task<List<CardWithImage>> ConvertCardsToImages(CancellationToken token, List<Card> cards,
            MitaLorClient melletraClient, string domain, string pageId, List<Filter> pageFilters,
            List<ValidCardTypes> allowedCardTypes,
            Action<string, object> updateProgressBar = null, Action<object> incrementProgressBar = null, object objectToPassToProgressBar = null)
        {

            List<CardWithImage> retCards = new List<CardWithImage>();

            //get the data sources for the cards
            List<long> cardIds = cards.Select(c => c.CardId).ToList();
            List<CardDataSources> cardsDataSources = await melletraClient.GetCardsDataSourcesAsync(cardIds, token);
            foreach (var card in cards)
            {
                CardDataSources dataSources = cardsDataSources.Find(c =>
                {
                    // A card's data sources are matched by numeric id, or by the URN compared with
                    // the id as text. When nothing matches, dataSources is null and goes to the
                    // filter subset as null.
                    return c.CardId == card.CardId || c.CardId.ToString() == card.Urn;
                });
                // Each card gets only the page filters that apply to its own data sources, rather
                // than all of them.
                IEnumerable<Filter> filters = FilterUtility.GetFiltersSubset(pageFilters, dataSources);

                CardWithImage cardWithImage = await ConvertCardToImages(token, card, melletraClient,
                    domain, pageId, filters, allowedCardTypes, updateProgressBar,
                    incrementProgressBar, objectToPassToProgressBar);

                if (cardWithImage != null)
                {
                    retCards.Add(cardWithImage);
                }
            }

            return retCards;
        }

        public static ValidCardTypes GetValidCardType(Card card, List<ValidCardTypes> allowedCardTypes)
        {
            // A card with neither a positive id nor a URN is always Invalid, whatever its type.
            string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;
            if (!string.IsNullOrEmpty(cardId))
            {
                // A kpi card is sorted into table or chart by its chart subtype. Each is returned
                // only if that kind is in the allowed list; otherwise the result is Invalid.
                if (card.Type.Equals(ChartCardType, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (IsTableCard(card))
                    {
                        //it's a table card
                        if (allowedCardTypes.Contains(ValidCardTypes.TableCard))
                        {
                            return ValidCardTypes.TableCard;
                        }
                    }
                    else
                    {
                        if (allowedCardTypes.Contains(ValidCardTypes.ChartCard))
                        {
                            return ValidCardTypes.ChartCard;
                        }
                    }
                }
                else if (card.Type.Equals(DocCardType, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (allowedCardTypes.Contains(ValidCardTypes.DocCard))
                    {
                        return ValidCardTypes.DocCard;
                    }
                }
                else if (IsSumoCard(card))
                {
                    if (allowedCardTypes.Contains(ValidCardTypes.SumoCard))
                    {
                        return ValidCardTypes.SumoCard;
                    }
                }
                else if (card.Type.Equals(MelletraApp, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (allowedCardTypes.Contains(ValidCardTypes.MelletraApps))
                    {
                        return ValidCardTypes.MelletraApps;
                    }
                }
            }

            return ValidCardTypes.Invalid;
        }

        /// <summary>
        /// This function converts a CardWithImage object into a list of CardWithImage objects
        /// For basic charts, this will do nothing (list with 1 item).  For table cards and 
        /// SUMO cards, this will return multiple cards with image objects
        /// </summary>
        /// <param name="card">The card to convert</param>
        /// <param name="melletraClient">The Melletra client</param>
        /// <param name="token">The cancelation token</param>
        /// <param name="width">The width to display each image at</param>
        /// <param name="height">The height to display each image at</param>
        /// <param name="applyPageFilters">True to apply page filters, false otherwise</param>
        /// <returns>The equivalent cards with images of the one passed in.  Task.FromResult(<paramref name="card"/>) if for a basic chart card.</returns>
        [Obsolete("GetDetailedImage() should now be called with a list of page filters")]
        public static async Task<List<CardWithImage>> GetDetailedImage(CancellationToken token, CardWithImage card, MitaLorClient melletraClient,
            long width, long height, bool applyPageFilters)
        {
            return await GetDetailedImage(token, card, melletraClient, width, height, new List<Filter>());
        }

        /// <summary>
        /// This function converts a CardWithImage object into a list of CardWithImage objects
        /// For basic charts, this will do nothing (list with 1 item).  For table cards and 
        /// SUMO cards, this will return multiple cards with image objects
        /// </summary>
        /// <param name="card">The card to convert</param>
        /// <param name="melletraClient">The Melletra client</param>
        /// <param name="token">The cancelation token</param>
        /// <param name="width">The width to display each image at</param>
        /// <param name="height">The height to display each image at</param>
        /// <param name="pageFilters">The page filters to apply, if any</param>
        /// <returns>The equivalent cards with images of the one passed in.  Task.FromResult(<paramref name="card"/>) if for a basic chart card.</returns>
        public static async Task<List<CardWithImage>> GetDetailedImage(CancellationToken token, CardWithImage card, MitaLorClient melletraClient,
            long width, long height, List<Filter> pageFilters)
        {
            if (card == null)
            {
                return null;
            }
            else
            {
                return await GetDetailedImage(token, card.Card, melletraClient, width, height, pageFilters);
            }
        }

        /// <summary>
        /// This function converts a CardWithOwner object into a list of CardWithImage objects
        /// For basic charts, this will do nothing (list with 1 item).  For table cards and 
        /// SUMO cards, this will return multiple cards with image objects
        /// </summary>
        /// <param name="token">The cancelation token</param>
        /// <param name="card">The card to convert</param>
        /// <param name="melletraClient">The Melletra client</param>
        /// <param name="width">The width to display each image at</param>
        /// <param name="height">The height to display each image at</param>
        /// <param name="pageFilters">The page filters to apply, if any</param>
        /// <returns>The equivalent cards with images of the one passed in.  Task.FromResult(<paramref name="card"/>) if for a basic chart card.</returns>
        public static async Task<List<CardWithImage>> GetDetailedImage(CancellationToken token,
            CardWithOwner card, MitaLorClient melletraClient, long width, long height, List<Filter> pageFilters)
        {
            List<CardWithImage> retval = new List<CardWithImage>();

            //increase the image 50% for better resolution
            long widthToUse = Convert.ToInt64(width * imageEnlargementSize);
            long heightToUse = Convert.ToInt64(height * imageEnlargementSize);

            CardWithImage cardToReturn = new CardWithImage(card, null);
            if (card != null)
            {
                // The owner name is looked up only once per card object. A missing or nameless
                // user gives an empty string.
                if (!card.OwnerFetched)
                {
                    card.OwnerName = await GetUserName(token, card.OwnerUserId, melletraClient);
                }

                if (card.Type.Equals(ChartCardType, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (IsTableCard(card))
                    {
                        // Table cards turn into up to 10 page images at the default row count.
                        return await GetTableCards(token, card, melletraClient, width, height, pageFilters, 10, -1);
                    }
                    else
                    {
                        string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;

                        cardToReturn.CardImage = await melletraClient.GetChartCardFilteredImageAsync(cardId, widthToUse, heightToUse, pageFilters, token);
                        
                        // Any page filter at all marks the image with the filter icon, which is
                        // drawn after the watermark.
                        bool filtered = pageFilters.Count > 0;

                        cardToReturn.ImageWidth = width;
                        cardToReturn.ImageHeight = height;

                        if (cardToReturn.CardImage != null && cardToReturn.CardImage.Image != null)
                        {
                            cardToReturn.CardImage.Image.Bitmap = ImageUtility.AddMelletraWatermark(cardToReturn.CardImage.Image.Bitmap);
                            if (filtered)
                            {
                                cardToReturn.CardImage.Image.Bitmap = ImageUtility.AddFilterIcon(cardToReturn.CardImage.Image.Bitmap);
                            }
                        }

                        retval.Add(cardToReturn);
                    }
                }
                else if (card.Type.Equals(DocCardType, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Document images are fetched square at the larger of the two sizes, then
                    // scaled into the requested box.
                    System.Drawing.Bitmap bmp = await melletraClient.GetDocCardImageAsync(card.CardId.ToString(), Math.Max(widthToUse, heightToUse),
                       token);

                    if (bmp != null)
                    {
                        cardToReturn.CardImage = new CardImage();
                        cardToReturn.CardImage.Summary = new Summary();
                        cardToReturn.CardImage.Image = new Image();
                        bmp = ImageUtility.ScaleImage(bmp, Convert.ToInt32(widthToUse), Convert.ToInt32(heightToUse), true);
                        if (bmp != null)
                        {
                            cardToReturn.CardImage.Image.Bitmap = ImageUtility.AddMelletraWatermark(bmp);
                            cardToReturn.ImageWidth = width;
                            cardToReturn.ImageHeight = height;

                            retval.Add(cardToReturn);
                        }
                    }
                }
                else if (IsSumoCard(card))
                {
                    // Sumo cards turn into up to 10 page images, the same way as table cards.
                    return await GetDetailedSumoCardWithImage(token, card, melletraClient, width, height, pageFilters, 10, -1);
                }
                else if (card.Type.Equals(MelletraApp, StringComparison.CurrentCultureIgnoreCase))
                {
                    //this is a melletra app, so get a generic picture for it
                    if (cardToReturn.CardImage == null)
                    {
                        // cardToReturn was created with no image, so this always fetches the app
                        // image here. The call replaces cardToReturn entirely.
                        cardToReturn = await GetDefaultMelletraAppImage(token, cardToReturn.Card, melletraClient) ?? cardToReturn;
                    }

                    if (cardToReturn.CardImage != null && cardToReturn.CardImage.Image.Bitmap != null)
                    {
                        Bitmap bmp = cardToReturn.CardImage.Image.Bitmap;
                        bmp = ImageUtility.ScaleImage(bmp, Convert.ToInt32(widthToUse), Convert.ToInt32(heightToUse), true);
                        if (bmp != null)
                        {
                            bmp = ImageUtility.AddMelletraWatermark(bmp);
                            cardToReturn.CardImage.Image.Bitmap = bmp;
                        }
                    }
                    retval.Add(cardToReturn);
                }
                else
                {
                    // Card types that are not recognised are returned once with no image, so the
                    // caller still gets one entry.
                    retval.Add(cardToReturn);
                }
            }   

            return retval;
        }

        public static List<CardWithImage> GetEntireCardImages(CancellationToken token, List<CardWithImage> cards)
        {
            if (cards == null)
            {
                return null;
            }
            List<CardWithImage> retVal = new List<CardWithImage>(cards.Count);
            if (cards.Count > 0)
            {
                foreach (CardWithImage card in cards)
                {
                    // On cancellation, the cards finished so far are returned, not null.
                    if (token.IsCancellationRequested)
                    {
                        return retVal;
                    }

                    retVal.Add(GetEntireCardImage(token, card));
                }
            }

            return retVal;
        }

        /// <summary>
        /// This function takes the card, if it's a non-table chart card
        /// and creates the entire card image that contains the title, summary number and chart data
        /// </summary>
        /// <param name="card">The card to get the entire card image for</param>
        /// <returns></returns>
        public static CardWithImage GetEntireCardImage(CancellationToken token, CardWithImage card)
        {
            // Whole-card images are built only for kpi cards that are not tables. Every other card
            // is passed back unchanged.
            if (card != null
                && card.Card != null
                && card.Card.Type.Equals(ChartCardType, StringComparison.CurrentCultureIgnoreCase)
                && !IsTableCard(card))
            {
                Bitmap b = ImageUtility.CreateEntireCard(card.CardImage.Image.Bitmap, card.Card.Title, card.CardImage.Summary);
                if (b != null)
                {
                    card.EntireCardImage = new CardImage();
                    card.EntireCardImage.Image.Bitmap = b;
                    // The whole-card image already shows the summary figure, so it does not carry
                    // a Summary of its own.
                    card.EntireCardImage.Summary = null;
                }
            }

            return card;
        }

        public static Card PubCardToCard(PublicationGroupCard pubCard)
        {
            if (pubCard == null)
            {
                return null;
            }
            // Publication cards have no numeric id. CardId 0 makes every caller fall back to the
            // URN, and document cards, which need a numeric id, are skipped.
            return new Card()
            {
                CardId = 0,
                Urn = pubCard.Urn,
                Active = pubCard.Active,
                AllowTableDrill = pubCard.AllowTableDrill,
                CardUpdated = pubCard.BadgeUpdated,
                CreatorUserId = pubCard.CreatorId == null ? null : (long?)pubCard.CreatorId.Value,
                DataUpdated = pubCard.DataUpdated,
                Description = pubCard.Description,
                Locked = pubCard.Locked,
                OwnerUserId = pubCard.OwnerId,
                Title = pubCard.Title,
                Type = pubCard.Type,
                Metadata = new Metadata()
                {
                    ChartType = pubCard.Metadata.ChartType
                }
            };
        }

        public static async Task<string> GetUserName(CancellationToken token, long? userId, MitaLorClient melletraClient)
        {
            if (userId != null && userId.HasValue)
            {
                User user = await melletraClient.EnsureAuthCall(c => c.Users.GetUserAsync(token, userId.Value));
                if (user != null && !string.IsNullOrEmpty(user.DisplayName))
                {
                    return user.DisplayName;
                }
            }
            // An empty string, not null, stands for an unknown owner, so callers can show it
            // directly.
            return "";
        }

        public static int DetermineNumberOfSlides(int numberOfCards, int numberOfCardsPerSlide)
        {
            // Zero cards per slide is treated as one, so the division never divides by zero.
            if (numberOfCardsPerSlide == 0)
            {
                numberOfCardsPerSlide = 1;
            }

            // This rounds up: 7 cards at 3 per slide gives 2 remainder 1, so 3 slides.
            int numberOfSlides = numberOfCards / numberOfCardsPerSlide;
            if (numberOfCards % numberOfCardsPerSlide > 0)
            {
                ++numberOfSlides;
            }

            return numberOfSlides;
        }

        public static bool IsTableCard(CardWithImage card)
        {
            return IsTableCard(card.Card);
        }
        public static bool IsTableCard(Card card)
        {
            // Both the plain and the heatmap table subtypes count as table cards. Metadata must be
            // present for either to match.
            return card.Type.Equals(ChartCardType, StringComparison.CurrentCultureIgnoreCase)
                && card.Metadata != null
                && (card.Metadata.ChartType.Equals(TableCardSubType, StringComparison.CurrentCultureIgnoreCase)
                || card.Metadata.ChartType.Equals(HeatTableCardSubType, StringComparison.CurrentCultureIgnoreCase));
        }

        public static bool IsSumoCard(CardWithImage card)
        {
            return IsSumoCard(card.Card);
        }
        public static bool IsSumoCard(Card card)
        {
            // A null card is simply not a Sumo card, so callers do not need to check for null
            // first.
            if (card == null)
            {
                return false;
            }
            return card.Type.Equals(SumoCardType, StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion

        #region Melletra App Methods
        /// <summary>
        /// This function gets the default image for a Melletra App
        /// </summary>
        /// <param name="token">The cancelation token</param>
        /// <param name="card">The card to get the image for</param>
        /// <param name="melletraClient">The Melletra client</param>
        /// <returns>The image for the card passed in</returns>
        private static async Task<CardWithImage> GetDefaultMelletraAppImage(CancellationToken token,
            Card card, MitaLorClient melletraClient)
        {
            CardWithImage retCard = null;

            //we need to get the badge details to get the melletra app info
            string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;
            BadgeDetails details = await melletraClient.GetBadgeAsync(cardId, token);

            //now we need the current user environment
            UserEnvironment env = await melletraClient.EnsureAuthCall(c => c.Users.GetCurrentUserEnvironmentAsync(token));

            //now we need the url we need to make the call to get the HTML
            string appUrl = string.Format(melletraAppUrl, details.MelletraAppId, env.MelletraAppsDomain,
                env.User.Id, WebUtility.UrlEncode(env.User.Detail.Email),
                WebUtility.UrlEncode(env.User.DisplayName), env.Customer,
                env.Locale, env.Environment);

            //get the current connection object
            MelletraConnection conn = MelletraAccount.GetDefaultConnection();

            //now we get the image off of the internet
            Bitmap bmp = await SvgManipulation.GetSvg(token, card.Title, appUrl, melletraClient.Domain,
                conn.Username, conn.Password);
            // If no image can be fetched, the result is null, which ConvertCardToImages treats as
            // unsupported.
            if (bmp != null)
            {
                CardImage cardImage = new CardImage();
                cardImage.Image.Bitmap = bmp;

                retCard = new CardWithImage();
                retCard.Card = new CardWithOwner(card);
                retCard.CardImage = cardImage;
            }

            return retCard;
        }
        #endregion

        #region Doc Card Methods

        private static async Task<CardWithImage> GetDocCardWithImage(CancellationToken token,
            Card card, MitaLorClient melletraClient, long size)
        {
            // Document images are looked up by numeric id only. Cards that have only a URN give
            // null.
            if (card == null || card.CardId <= 0)
            {
                return null;
            }

            Bitmap bmp = await melletraClient.GetDocCardImageAsync(card.CardId.ToString(), size,
                token);
            CardImage cardImage = new CardImage();
            cardImage.Image.Bitmap = bmp;

            return new CardWithImage()
            {
                Card = new CardWithOwner(card),
                CardImage = cardImage
            };
        }
        #endregion

        #region Image Card Methods
        /// <summary>
        /// This function gets the image card image for an image card
        /// </summary>
        /// <param name="card">The card to get the image card for</param>
        /// <param name="melletraClient">The Melletra client to run the queries on</param>
        /// <returns></returns>
        private static Task<CardWithImage> GetImageCardWithImage(CancellationToken token,
            Card card, MitaLorClient melletraClient)
        {
            return null;
        }
        #endregion

        #region Summary Sumo Card Methods
        /// <summary>
        /// This function gets the card and image for a summary Sumo card (what appears on the cards page)
        /// </summary>
        /// <param name="card">The card to get the image for</param>
        /// <param name="melletraClient">The Melletra client to use for the queries</param>
        /// <returns>The detailed image (there is only 1 image as this is the summary)
        /// for the card passed in</returns>
        private static async Task<CardWithImage> GetSummarySumoCardWithImage(CancellationToken token, Card card, MitaLorClient melletraClient,
            List<Filter> pageFilters)
        {
            CardWithImage retVal = null;
            // The on-page Sumo image shows at most 10 rows and the first 2 columns, which is
            // enough to fill the 200 x 105 image.
            int numberOfRows = 10;
            int numberOfColumns = 2;

            //first get the query for the sumo card
            DataQueryRequest request = await GetSumoDataRequest(token, card, melletraClient, pageFilters);
            if (request != null)
            {
                //limiting to 10 rows should be big enough for any cell
                DataQueryRequest limitedCountRequest = LimitResults(request, 0, numberOfRows);
                limitedCountRequest = LimitColumns(limitedCountRequest, numberOfColumns);

                if (limitedCountRequest != null)
                {
                    DataQueryResponse response = await GetSumoData(token, limitedCountRequest, card, melletraClient);
                    if (response != null)
                    {
                        CardImage cardImage = GetSumoTableCardImage(response, melletraClient);

                        if (cardImage != null)
                        {
                            retVal = new CardWithImage();
                            retVal.Card = new CardWithOwner(card);
                            retVal.CardImage = cardImage;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// This function gets the card and the image for a detailed Sumo card
        /// </summary>
        /// <param name="card">The card we're interested in</param>
        /// <param name="client">The Melletra client to use, needed for fetching other stuff</param>
        /// <param name="width">The width the card should appear at</param>
        /// <param name="height">The height the card should appear at</param>
        /// <returns>The card and the images for said card</returns>
        private static async Task<List<CardWithImage>> GetDetailedSumoCardWithImage(CancellationToken token,
            CardWithOwner card, MitaLorClient client, long width, long height,
            List<Filter> pageFilters, int maximumNumberOfCards = -1, int numberOfRows = -1)
        {
            List<CardWithImage> cards = new List<CardWithImage>();
            TableData tableData = await GetSumoData(token, card, client, width, height, pageFilters,
                maximumNumberOfCards, numberOfRows);

            if (tableData != null)
            {
                int offset = 0;
                int pageCount = 1;
                // Pages are built until the page count reached by added images meets
                // TotalNumberOfPages, or the offset passes the row count. Because the test is <=,
                // an offset equal to Length still makes one more pass.
                while (offset <= tableData.Length)
                {
                    //create the images
                    string formattedHtml = GetFormattedHtml(tableData, offset, tableData.NumberOfRowsPerPage);
                    Bitmap bmp = GetTableImage(formattedHtml, width, height, pageCount, tableData.TotalNumberOfPages, tableData.CssData, pageFilters.Count > 0);
                    if (bmp != null)
                    {
                        CardImage cardImage = new CardImage();
                        cardImage.Image.Bitmap = bmp;

                        CardWithImage cardWithImage = new CardWithImage();
                        cardWithImage.Card = card;
                        cardWithImage.CardImage = cardImage;
                        cardWithImage.CardImage.Summary = new Summary();
                        cardWithImage.ImageWidth = width;
                        cardWithImage.ImageHeight = height;
                        cardWithImage.TableOffset = offset;
                        cardWithImage.TableCount = tableData.NumberOfRowsPerPage;

                        cards.Add(cardWithImage);
                    }

                    // The count of added images is what stops the loop. If an image fails to
                    // render, that page is skipped and the loop runs on to later offsets.
                    if (cards.Count >= tableData.TotalNumberOfPages)
                    {
                        break;
                    }

                    offset += tableData.NumberOfRowsPerPage;
                    ++pageCount;
                }
            }

            return cards;
        }

        /// <summary>
        /// This function gets the data query request for the sumo card
        /// </summary>
        /// <param name="card">The card to get the request for</param>
        /// <param name="melletraClient">The melletra client to use</param>
        /// <param name="pageFilters">The page filters to apply, if any</param>
        /// <returns>The data query request for the sumo card</returns>
        private static async Task<DataQueryRequest> GetSumoDataRequest(CancellationToken token, Card card,
            MitaLorClient melletraClient, List<Filter> pageFilters)
        {
            DataQueryRequest request = null;

            //we'll only have a request if there are subscribers
            //we need to get the badge data (the subscribers) to find out
            try
            {
                var badges = await melletraClient.GetBadgesAsync(token, new string[] { card.CardId > 0 ? card.CardId.ToString() : card.Urn });
                // A request is built only when exactly one badge comes back, and it uses that
                // badge's first subscription query.
                if (badges != null && badges.Count == 1)
                {
                    var badge = badges[0];
                    if (badge != null && badge.Subscriptions != null && badge.Subscriptions.Count > 0)
                    {
                        string requestStr = badge.Subscriptions[0].JsonQuery;
                        if (!string.IsNullOrEmpty(requestStr))
                        {
                            request = JsonConvert.DeserializeObject<DataQueryRequest>(requestStr);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            DataQueryBuilder requestBuilder = new DataQueryBuilder(request);
            pageFilters.ForEach((f) =>
            {
                string filterType = f.Operand;
                switch(filterType)
                {
                    case "IN":
                        requestBuilder.AddWhereIn(f.Column, f.Values);
                        break;
                    case "NOT_IN":
                        requestBuilder.AddWhereNotIn(f.Column, f.Values);
                        break;
                    case "BETWEEN":
                        // BETWEEN is applied only when both bounds are given. The single-value
                        // operands below read only the first value.
                        if(f.Values.Count > 1)
                        {
                            requestBuilder.AddWhereBetween(f.Column, f.Values[0], f.Values[1]);
                        }
                        break;
                    case "GREATER_THAN":
                        requestBuilder.AddWhereGreaterThan(f.Column, f.Values[0]);
                        break;
                    case "GREATER_THAN_EQUALS_TO":
                        requestBuilder.AddWhereGreaterThanOrEquals(f.Column, f.Values[0]);
                        break;
                    case "LESS_THAN":
                        requestBuilder.AddWhereLessThan(f.Column, f.Values[0]);
                        break;
                    case "LESS_THAN_EQUALS_TO":
                        requestBuilder.AddWhereLessThanOrEquals(f.Column, f.Values[0]);
                        break;
                    case "LIKE":
                        requestBuilder.AddWhereLike(f.Column, f.Values[0]);
                        break;
                    case "NOT_LIKE":
                        requestBuilder.AddWhereNotLike(f.Column, f.Values[0]);
                        break;
                    case "EQUALS":
                        requestBuilder.AddWhereEquals(f.Column, f.Values[0]);
                        break;
                    case "NOT_EQUALS":
                        requestBuilder.AddWhereNotEquals(f.Column, f.Values[0]);
                        break;
                    case "IS_NULL":
                        requestBuilder.AddIsNull(f.Column);
                        break;
                    case "IS_NOT_NULL":
                        requestBuilder.AddIsNotNull(f.Column);
                        break;
                    // Operands that are not recognised are skipped, so that filter is not applied
                    // to the Sumo data.
                    default:
                        break;
                }
            });
            return requestBuilder.QueryRequest;
        }

        /// <summary>
        /// This function gets the data query response (the actual data) for the Sumo card
        /// </summary>
        /// <param name="request">The request to run the query with</param>
        /// <param name="card">The card</param>
        /// <param name="melletraClient">The melletra client</param>
        /// <returns>The data query response (the actual data) for the Sumo card</returns>
        private static async Task<DataQueryResponse> GetSumoData(CancellationToken token, DataQueryRequest request,
            Card card, MitaLorClient melletraClient)
        {
            try
            {
                return await melletraClient.DataSets.QuerySumoTableAsync(token, card.CardId > 0 ? card.CardId.ToString() : card.Urn, request);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// This function limits the data query request to a certain number of columns
        /// </summary>
        /// <param name="request">The data query request to make a clone of and edit</param>
        /// <param name="numberOfColumns">The number of columns</param>
        /// <returns></returns>
        private static DataQueryRequest LimitColumns(DataQueryRequest request, int numberOfColumns)
        {
            // The request is cloned, so the caller's request keeps all its columns. Example: 5
            // columns limited to 2 removes the last 3.
            DataQueryRequest retVal = request.CloneJson();
            if (retVal != null)
            {
                if (numberOfColumns < request.Columns.Count)
                {
                    retVal.Columns.RemoveRange(numberOfColumns, request.Columns.Count - numberOfColumns);
                }
                return retVal;
            }
            return null;
        }

        /// <summary>
        /// This function limits the data query request to a certain offset and number of rows
        /// </summary>
        /// <param name="request">The data query request to make a clone of and edit</param>
        /// <param name="offset">The 0-based offset for the data</param>
        /// <param name="count">The number of rows to return</param>
        /// <returns></returns>
        private static DataQueryRequest LimitResults(DataQueryRequest request, int offset, int count)
        {
            DataQueryRequest retVal = request.CloneJson();
            // A negative offset or a count of zero or less gives null rather than an unlimited
            // query. Callers treat null as no data.
            if (retVal != null && offset >= 0 && count > 0)
            {
                if (retVal.Limit == null)
                {
                    retVal.Limit = new DataQueryRequest.LimitClause();
                }

                retVal.Limit.Offset = offset;
                retVal.Limit.Limit = count;

                return retVal;
            }
            return null;
        }

        /// <summary>
        /// This function modifies the request passed in to fetch a total instead of the rows
        /// of data
        /// </summary>
        /// <param name="request">The request to base off of</param>
        /// <returns>The new total request</returns>
        private static DataQueryRequest ConvertToTotalRequest(DataQueryRequest request,
            List<DataQueryResponse.DataSetMetadata> metadata, int columnOffset)
        {
            DataQueryRequest retVal = request.CloneJson();

            if (retVal != null)
            {
                //let's pick the 1st column to total
                retVal.Columns.Clear();
                // This scans from columnOffset for the first column that has a usable name, taken
                // directly or from a single-argument expression, and totals only that column. The
                // break after adding it keeps the total query to one column.
                for (int i = columnOffset; i < request.Columns.Count; ++i)
                {
                    DataQueryRequest.Expression column = request.Columns[i];
                    DataQueryResponse.DataSetMetadata columnMetadata = metadata[i];
                    if (column != null && columnMetadata != null)
                    {
                        DataQueryRequest.Expression exp = new DataQueryRequest.Expression()
                        {
                            ExpressionType = "FUNCTION",
                            Distinct = false,
                            Arguments = new List<DataQueryRequest.Expression>(1)
                        };

                        string columnName = null;
                        if (!string.IsNullOrEmpty(column.Column))
                        {
                            columnName = column.Column;
                        }
                        // A column built from a function, such as an aggregate, carries its real
                        // column name in its only argument.
                        if(string.IsNullOrEmpty(columnName) && column.Arguments != null && column.Arguments.Count == 1)
                        {
                            columnName = column.Arguments[0].Column;
                        }
                        exp.Arguments.Add(new DataQueryRequest.Expression()
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        });

                        // An expression with no column name is skipped, and the next column is
                        // tried. If none has a name, the query is left with no columns.
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            //if the column is a number, we need to do a sum (count just returns the row count)
                            if (DataTypeIsNumber(columnMetadata))
                            {
                                exp.ExpressionName = "SUM";
                            }
                            else
                            {
                                exp.ExpressionName = "COUNT";
                            }

                            //add this one to the columns
                            retVal.Columns.Add(exp);

                            //we can leave at this point
                            break;
                        }
                    }
                }
                // Grouping and ordering are cleared so the aggregate comes back as one row, which
                // is what GetSumoFooter requires.
                retVal.GroupByColumns?.Clear();
                retVal.OrderByColumns?.Clear();

                return retVal;
            }
            return null;
        }

        /// <summary>
        /// This function returns true if the metadata type passed in is a number (integer, double, float, long) and
        /// false otherwise
        /// </summary>
        /// <param name="metadata">The metadata to check ahainst</param>
        /// <returns>True if the metadata type passed in is a number, false otherwise</returns>
        private static bool DataTypeIsNumber(DataQueryResponse.DataSetMetadata metadata)
        {
            if (metadata == null || string.IsNullOrEmpty(metadata.Type))
            {
                return false;
            }

            // Only DOUBLE, DECIMAL and LONG count as numbers, compared by enum name, ignoring
            // case. Any other type name, or a missing one, is treated as text.
            return metadata.Type.Equals(DataType.DOUBLE.ToString(), StringComparison.CurrentCultureIgnoreCase)
                || metadata.Type.Equals(DataType.DECIMAL.ToString(), StringComparison.CurrentCultureIgnoreCase)
                || metadata.Type.Equals(DataType.LONG.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// This function returns true if the data type is a decimal
        /// </summary>
        /// <param name="metadata">The metadata to check</param>
        /// <returns>True if the metadata is a decimal, false otherwise</returns>
        private static bool DataTypeIsDecimal(DataQueryResponse.DataSetMetadata metadata)
        {
            if (metadata == null || string.IsNullOrEmpty(metadata.Type))
            {
                return false;
            }

            return metadata.Type.Equals(DataType.DOUBLE.ToString(), StringComparison.CurrentCultureIgnoreCase)
                || metadata.Type.Equals(DataType.DECIMAL.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// This functions looks at the data query response metadata to see if the value
        /// needs specific number formatting (e.g., commas are added for large numbers)
        /// </summary>
        /// <param name="value">The value to format (the display value)</param>
        /// <param name="metadata">The metadata for the column that includes the value</param>
        /// <param name="forceNumericFormat">True to force using the numeric formatting even if it's not a number (e.g., "Null Safe vs Result")
        /// this is used for when you force the SUM if it's not a number (because the total is always a number)</param>
        /// <returns>The value to display</returns>
        private static object FormatValue(object value, DataQueryResponse.DataSetMetadata metadata, bool forceNumericFormat = false)
        {
            if (value == null)
            {
                // A null value is passed back as null, and callers then write nothing into the
                // cell.
                return value;
            }

            // The decimal check has to come before the general number check, because
            // DataTypeIsNumber also accepts decimals. Swapping the two would drop the two decimal
            // places. Example: 1234.5 is shown as "1,234.50" in a culture that uses commas.
            if (metadata != null && DataTypeIsDecimal(metadata))
            {
                return string.Format("{0:N2}", value);
            }

            // Whole numbers get group separators and no decimals, so 1234567 becomes "1,234,567".
            // The forced form is used for totals, where a COUNT over text is still a number.
            if ((metadata != null && DataTypeIsNumber(metadata))
                || forceNumericFormat)
            {
                return string.Format("{0:N0}", value);
            }

            return value;
        }

        /// <summary>
        /// This function converts the data query response data into a table CardImage which has the html, css and summary data
        /// </summary>
        /// <param name="response">The response from doing the data query</param>
        /// <param name="melletraClient">The Melletra client needed to get the CSS location</param>
        /// <returns>The card image with the data</returns>
        private static CardImage GetSumoTableCardImage(DataQueryResponse response, MitaLorClient melletraClient)
        {
            CardImage retVal = null;
            if (response != null && melletraClient != null)
            {
                // The on-page image uses the same fixed 200 x 105 size as the table card image.
                int width = 200;

                //we need to calculate this off of the total width
                int height = 105;

                string cssLocation = GetCssLocation(melletraClient);
                List<string> htmlRows = ConvertToHtml(response);
                string html = string.Format("{0}{1}{2}",
                   GetSumoHeader(response, cssLocation, false), string.Join(Environment.NewLine, htmlRows), GetSumoFooter());

                System.Drawing.Size imageSize = new System.Drawing.Size(Convert.ToInt32(width), Convert.ToInt32(height));
                CssData cssData = HtmlRender.ParseStyleSheet(cssLocation, true);

                //add the image on the card.
                retVal = new CardImage();
                Bitmap bmp = (Bitmap)HtmlRender.RenderToImageGdiPlus(html, imageSize, imageSize,
                            System.Drawing.Text.TextRenderingHint.AntiAlias, cssData, null, null);

                // The rendered HTML may not fill the target size, so it is placed on a white
                // background of exactly that size.
                retVal.Image.Bitmap = (Bitmap)ImageUtility.AddWhiteBackgroundToFit(bmp, imageSize);
            }
            return retVal;
        }

        /// <summary>
        /// This function gets the Sumo header from the response passed in
        /// </summary>
        /// <param name="response">The response</param>
        /// <param name="cssLocation">The location of the CSS that relates to</param>
        /// <param name="isDetailed">True to format for a detail card, false to format for a "summary" card (e.g., the card that appears on the cards page)</param>
        /// <returns>The HTML for the total page header</returns>
        private static string GetSumoHeader(DataQueryResponse response, string cssLocation, bool isDetailed)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetMelletraTopOfPage(cssLocation));

            //we need to make sure the borders collapse on the cards
            sb.Append(@"<div class=""kpi_chart""><table id=""badge_table"" width=""100%"" height=""100%"" cellspacing=""0"" cellpadding=""0"" class=""bordered-table zebra-striped"" style=""max-height:400px;border-collapse:collapse;""><tr><th style=""border-style:hidden;"">&nbsp;</th>");
            
            //add the data headers
            //now add the html
            for (int c = 0; c < response.Columns.Count; ++c)
            {
                string column = response.Columns[c];
                var metadata = response.Metadata[c];

                //numbers are centered, everything else on the left
                string alignment = "text-align:left;";
                if (metadata != null)
                {
                    // Number headers are centred while number cells are right-aligned. Everything
                    // else is left-aligned.
                    if (DataTypeIsNumber(metadata))
                    {
                        alignment = "text-align:center;";
                    }
                }

                // Detailed pages use the stylesheet's font size. The on-page image uses a smaller
                // fixed font and padding.
                if (isDetailed)
                {
                    sb.Append(@"<th style=""overflow:hidden;");
                    sb.Append(alignment);
                    sb.Append(@"text-overflow:ellipsis;white-space:nowrap;background-color:#F9F9F9;"">");
                }
                else
                {
                    sb.Append(@"<th style=""font-size:11px;line-height:12px;overflow:hidden;padding:3px 5px 3px;");
                    sb.Append(alignment);
                    sb.Append(@"text-overflow:ellipsis;white-space:nowrap;background-color:#F9F9F9;"">");
                }

                if (!string.IsNullOrEmpty(column))
                {
                    sb.Append(column);
                }
                sb.Append(@"</th>");
            }
            sb.Append(@"</tr>");
            return sb.ToString();
        }

        /// <summary>
        /// This function converts the data query response into a bunch of HTML
        /// rows
        /// </summary>
        /// <param name="response">The response to convert into HTML</param>
        /// <returns>A list of HTML rows</returns>
        private static List<string> ConvertToHtml(DataQueryResponse response)
        {
            List<string> rows = new List<string>(response.Data.Count);

            bool oddRow = false;
            int rowCount = 1;
            foreach(List<object> row in response.Data)
            {
                // Null rows are skipped without using up a row number, so the numbers stay
                // consecutive.
                if (row != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(@"<tr>");

                    //first column is the row number
                    sb.Append(@"<td style=""font-size:11px;line-height:12px;padding:3px 5px 3px;text-align:right;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;"">");
                    sb.Append(rowCount);
                    sb.Append(@"</td>");

                    for (int c = 0; c < row.Count; ++c)
                    {
                        var value = row[c];
                        var metadata = response.Metadata[c];

                        //numbers go on the right, everything else on the left
                        sb.Append(@"<td style=""font-size:11px;line-height:12px;padding:3px 5px 3px;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;");
                        if (metadata != null)
                        {
                            if (DataTypeIsNumber(metadata))
                            {
                                sb.Append(@"text-align:right;");
                            }
                        }
                        sb.Append(@""">");

                        if (value != null)
                        {
                            sb.Append(FormatValue(value, metadata));
                        }

                        sb.Append(@"</td>");
                    }
                    sb.Append(@"</tr>");

                    rows.Add(sb.ToString());
                    oddRow = !oddRow;
                    ++rowCount;
                }
            }

            return rows;
        }

        private static string GetSumoFooter(DataQueryResponse totalResponse = null,
            List<DataQueryResponse.DataSetMetadata> originalMetadata = null)
        {
            // The total row is written only when the total query gave exactly one row and as many
            // columns as the original metadata. Otherwise only the closing markup is returned, so
            // the table still closes properly.
            if(totalResponse != null && totalResponse.RowCount == 1 && originalMetadata != null
                && originalMetadata.Count == totalResponse.ColumnCount)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(@"<tr class=""tbody-total-row"">");
                //the total column
                sb.Append(@"<td class=""position-relative ng-scope;"" style=""text-align:right;padding:3px 5px 3px;font-size:11px;line-height:12px;background-color:#F9F9F9;""><div id=""73-100-aggregate-footer"" ng-class=""{grouped: totals[$index].grouped}"" class=""footer-aggregate ng-binding"">TOTAL&nbsp;&nbsp;</div></td>");
                List<object> totals = totalResponse.Data[0];
                if (totals != null)
                {
                    for (int i = 0; i < totals.Count; ++i)
                    {
                        object total = totals[i];
                        // Totals are matched to the original metadata by position. This lets a
                        // COUNT over a text column still be formatted as a number and labelled
                        // Count.
                        var originalColumnMetadata = originalMetadata[i];

                        sb.Append(@"<td class=""position-relative ng-scope;"" style=""text-align:right;padding:3px 5px 3px;font-size:11px;line-height:12px;background-color:#F9F9F9;""><div class=""position-relative""><div data-ui-test_sumo-total-value=""string"" class=""footer-total ng-binding"">");
                        sb.Append(FormatValue(total, originalColumnMetadata, true));
                        sb.Append(@"&nbsp;&nbsp;</div><div id=""73-100-aggregate-footer"" ng-class=""{grouped: totals[$index].grouped}"" class=""footer-aggregate ng-binding"">");
                        if (originalColumnMetadata != null && DataTypeIsNumber(originalColumnMetadata))
                        {
                            sb.Append(@"Sum");
                        }
                        else
                        {
                            sb.Append(@"Count");
                        }
                        sb.Append(@"&nbsp;&nbsp;</div></div></td>");
                    }
                }
                sb.Append(@"</tr>");
                sb.Append(sumoFooter);

                return sb.ToString();
            }
            else
            {
                return sumoFooter;
            }
        }

        public static async Task<TableData> GetSumoData(CancellationToken token, CardWithOwner card, MitaLorClient client, long width,
            long height, List<Filter> pageFilters, int maximumNumberOfCards = -1, int numberOfRows = -1)
        {
            TableData data = null;

            //first get the query for the sumo card
            DataQueryRequest request = await GetSumoDataRequest(token, card, client, pageFilters);
            if (request != null)
            {
                //calculate how many rows we can fit on the page
                int numberOfRowsPerPage = numberOfRows;
                if (numberOfRowsPerPage < 0)
                {
                    // Example: a height of 105 gives 210 pixels, and at 24 pixels per Sumo row
                    // that is 8 rows, trimmed to 6 below.
                    numberOfRowsPerPage = GetNumberOfRowsPerImage(height, true);

                    //always remove a couple of rows as not everything is the exact height
                    if (numberOfRowsPerPage > 2)
                    {
                        numberOfRowsPerPage -= 2;
                    }
                }

                //limit the runs to 10 pages
                DataQueryRequest limitedCountRequest = LimitResults(request, 0, 10 * numberOfRowsPerPage);

                if (limitedCountRequest != null)
                {
                    DataQueryResponse response = await GetSumoData(token, limitedCountRequest, card, client);
                    if (response != null)
                    {
                        //now we need the totals, because it displays some weird results when we don't have charts include the whole set of data
                        int columnOffset = 0;
                        DataQueryResponse totalResponse = null;
                        // Each pass builds a total query starting at the next column offset. The
                        // loop ends with the first offset whose total query answers, or once every
                        // column has been tried. If no total query answers, data stays null and
                        // the card gets no detailed pages at all, even though its rows were
                        // fetched.
                        while (totalResponse == null)
                        {
                            //if the column offset becomes larger than the number of columns, we're done
                            if (columnOffset >= request.Columns.Count)
                            {
                                break;
                            }

                            //we need to convert this to an aggregate query
                            DataQueryRequest totalRequest = ConvertToTotalRequest(request, response.Metadata, columnOffset);
                            if (totalRequest != null)
                            {
                                totalResponse = await GetSumoData(token, totalRequest, card, client);
                                if (totalResponse != null)
                                {
                                    data = new TableData();
                                    data.NumberOfRowsPerPage = numberOfRowsPerPage;
                                    // The page count uses the rows actually returned, not the
                                    // table's full size, and is capped at 10 pages. For example,
                                    // 45 rows at 6 per page gives 8 pages.
                                    data.TotalNumberOfPages = GetTotalPages(response.Data.Count, data.NumberOfRowsPerPage, 10);
                                    data.Summary = null;

                                    string cssLocation = GetCssLocation(client);
                                    data.HtmlHeader = GetSumoHeader(response, cssLocation, true);
                                    data.AddRows(ConvertToHtml(response));
                                    data.CssData = HtmlRender.ParseStyleSheet(cssLocation, true);
                                    data.HtmlFooter = GetSumoFooter(totalResponse, response.Metadata);
                                    break;
                                }
                            }

                            ++columnOffset;
                        }
                    }
                }
            }

            return data;
        }
        #endregion

        #region Table Card Methods
        /// <summary>
        /// This function gets the CardWithImage object and applies the convert GetTableCardImage gets for a table card
        /// </summary>
        /// <param name="card">The card that is a table card</param>
        /// <param name="melletraClient">The Melletra client to use to query off of</param>
        /// <param name="pageFilters">The page filters to apply onto the card, if any</param>
        /// <returns>The table card and the image for said table card</returns>
        private static async Task<CardWithImage> GetTableCardWithImage(CancellationToken token,
            Card card, MitaLorClient melletraClient, List<Filter> pageFilters)
        {
            CardWithImage retVal = null;
            CardImage cardImage = await GetTableCardImage(token, card, melletraClient, pageFilters);
            if (cardImage != null)
            {
                retVal = new CardWithImage();
                retVal.Card = new CardWithOwner(card);
                retVal.CardImage = cardImage;
            }

            return retVal;
        }

        /// <summary>
        /// This function gets the image for a table card.  The images
        /// we should be getting for table cards are the "on page"
        /// images
        /// </summary>
        /// <param name="card">The card that you want the image for</param>
        /// <param name="melletraClient">The client you want to make</param>
        /// <param name="pageFilters">The page filters to use, if any, in fetching the image</param>
        /// <returns>The image for the table card....always a small one</returns>
        private static async Task<CardImage> GetTableCardImage(CancellationToken token, Card card,
            MitaLorClient melletraClient, List<Filter> pageFilters)
        {
            CardImage cardImage = null;

            string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;
            HtmlWithSummary html = await melletraClient.GetTableCardFilteredAsHtmlAsync(cardId,
                ResourceManager.ImageSize.TINY, pageFilters, token);

            int width = 200;
            int height = 105;
            if (html != null && !string.IsNullOrEmpty(html.Html))
            {
                // This is the same stylesheet address that GetCssLocation builds.
                string cssLocation = string.Format("https://{0}/public/stylesheets/features-1.css", melletraClient.Domain);

                string encapHtml = EncloseTableHtml(html.Html, cssLocation, width);

                System.Drawing.Size imageSize = new System.Drawing.Size(Convert.ToInt32(width), Convert.ToInt32(height));
                CssData cssData = HtmlRender.ParseStyleSheet(cssLocation, true);

                //add the image on the card.
                cardImage = new CardImage();
                Bitmap bmp = (Bitmap)HtmlRender.RenderToImageGdiPlus(encapHtml.ToString(), imageSize, imageSize,
                            System.Drawing.Text.TextRenderingHint.AntiAlias, cssData, null, null);

                cardImage.Image.Bitmap = (Bitmap)ImageUtility.AddWhiteBackgroundToFit(bmp, imageSize);
                cardImage.Summary = html.Summary;
            }

            return cardImage;
        }

        public static async Task<TableData> GetTableData(CancellationToken token, CardWithOwner card,
            MitaLorClient client, long width, long height, List<Filter> pageFilters,
            int maximumNumberOfCards = -1, int numberOfRows = -1)
        {
            TableData data = null;

            //the summary value
            Summary summary = null;

            //make sure the card is a table card
            if (IsTableCard(card))
            {
                //we need to increase the size so that the scaling doesn't make it hard to read
                int widthScaling = 3;
                int widthToUse = Convert.ToInt32(width * widthScaling);
                // The width is raised in whole multiples until it reaches at least 1000 pixels, so
                // the server lays the table out wide enough to stay readable once scaled down. For
                // example, a width of 200 gives 600, then 800, then 1000, so the multiple is 5.
                // The width must be positive for this loop to end.
                while (widthToUse < 1000)
                {
                    widthScaling += 1;
                    widthToUse = Convert.ToInt32(width * widthScaling);
                }

                //the images are always 200 x 105 at default zoom.  That's too small for a nice looking
                //image so we'll make it 3x the size of the default zoom
                int heightToUse = Convert.ToInt32(height * 3);

                HtmlWithSummary html = null;

                string cardId = card.CardId > 0 ? card.CardId.ToString() : card.Urn;
                html = await client.GetTableCardFilteredAsHtmlAsync(cardId, widthToUse, heightToUse, pageFilters, token);
                summary = html != null ? html.Summary : null;
                if (html != null && !string.IsNullOrEmpty(html.Html))
                {
                    string cssLocation = GetCssLocation(client);

                    string encapHtml = EncloseTableHtml(html.Html, cssLocation, widthToUse);

                    //our table cards are typically short.
                    if (!string.IsNullOrEmpty(encapHtml))
                    {
                        data = ParseHtml(encapHtml);
                        data.CssData = HtmlRender.ParseStyleSheet(cssLocation, true);

                        if (numberOfRows < 0)
                        {
                            // Example: a height of 105 gives 210 pixels, and at 32 pixels per row
                            // that is 6 rows per page.
                            data.NumberOfRowsPerPage = GetNumberOfRowsPerImage(height, false);
                        }
                        else
                        {
                            data.NumberOfRowsPerPage = numberOfRows;
                        }

                        // This is capped at 10 pages. For example, 25 rows at 6 per page gives 4
                        // full pages plus 1 partial, so 5 pages.
                        data.TotalNumberOfPages = GetTotalPages(data.Length, data.NumberOfRowsPerPage, 10);
                        data.Summary = summary;
                    }
                }
            }

            return data;
        }

        public static string GetFormattedHtml(TableData tableData, int offset, int count)
        {
            string retVal = null;
            if (tableData != null)
            {
                return string.Format("{0}{1}{2}", tableData.HtmlHeader,
                    tableData.GetRows(offset, count), tableData.HtmlFooter);
            }
            return retVal;
        }

        public static Bitmap GetTableImage(string html, long width, long height, int pageCount,
            int totalPages, CssData cssData, bool applyFilterIcon = false)
        {
            Bitmap bmp = null;

            if (!string.IsNullOrEmpty(html) && cssData != null)
            {
                // Rendering is done at twice the requested size. For example, 400 x 300 renders at
                // 800 x 600, which matches the doubling in GetNumberOfRowsPerImage.
                int widthToUse = Convert.ToInt32(width * 2);
                int heightToUse = Convert.ToInt32(height * 2);

                System.Drawing.Size imageSize = new System.Drawing.Size(widthToUse, heightToUse);

                //for filtered images we need to move the text down a bit
                if (applyFilterIcon)
                {
                    cssData.AddCssBlock("all", new CssBlock("table", new Dictionary<string, string>()
                    {
                        { "margin-top", "30px" }
                    }));
                }

                Bitmap imageToReturn = (Bitmap)HtmlRender.RenderToImageGdiPlus(html, imageSize, imageSize,
                    System.Drawing.Text.TextRenderingHint.AntiAliasGridFit, cssData, null, null);

                if (imageToReturn != null)
                {
                    bmp = (Bitmap)ImageUtility.AddWhiteBackgroundToFit(imageToReturn, imageSize);
                    // A "Page n of m" caption goes with the watermark only when there is more than
                    // one page. A single page gets the plain watermark.
                    if (totalPages > 1)
                    {
                        bmp = ImageUtility.AddMelletraWatermark(bmp, string.Format(tableCardFooter, pageCount, totalPages));
                    }
                    else
                    {
                        bmp = ImageUtility.AddMelletraWatermark(bmp);
                    }

                    //add the filter icon at the end
                    bmp = applyFilterIcon ? ImageUtility.AddFilterIcon(bmp) : bmp;
                }
            }

            return bmp;
        }

        /// <summary>
        /// This function gets the number of rows per image at the defined scaling
        /// </summary>
        /// <param name="height">The amount of pixel height for the container that the
        /// rendered images will be in</param>
        /// <param name="isSumo">True if for sumo card, false otherwise</param>
        /// <returns>The number of rows to display per image</returns>
        public static int GetNumberOfRowsPerImage(long height, bool isSumo = false)
        {
            //the images are always 200 x 105 at default zoom.  That's too small for a nice looking
            //image so we'll make it 2x the size of the default zoom
            int heightToUse = Convert.ToInt32(height * 2);

            int pixelsPerRow = DataUtility.pixelsPerRow;
            if (isSumo)
            {
                //the Sumo card has space at the top to do filters, so it's actually smaller
                pixelsPerRow -= 8;
            }

            // Integer division drops the remainder, so a partial row never counts. Example: a
            // height of 100 gives 200 pixels, 200 / 32 = 6 table rows, or 200 / 24 = 8 Sumo rows.
            return Convert.ToInt32(heightToUse / pixelsPerRow);
        }

        /// <summary>
        /// This function gets the total number of pages of data that are in the table card
        /// </summary>
        /// <param name="totalNumberOfRecords">The total number of records</param>
        /// <param name="numberOfRowsPerPage">The number of rows on each page</param>
        /// <param name="maximumNumberOfPages">The maximum number of pages, 0 or less for no limit</param>
        /// <returns>The total number of pages of data</returns>
        public static int GetTotalPages(int totalNumberOfRecords, int numberOfRowsPerPage, int maximumNumberOfPages = 10)
        {
            // Zero rows per page is treated as one, so the division below never divides by zero. A
            // negative value is passed on unchanged.
            if (numberOfRowsPerPage == 0)
            {
                numberOfRowsPerPage = 1;
            }

            // This rounds up: 25 records at 6 per page gives 4 remainder 1, so 5 pages. Zero
            // records gives zero pages.
            int numberOfPages = totalNumberOfRecords / numberOfRowsPerPage;
            if (totalNumberOfRecords % numberOfRowsPerPage > 0)
            {
                ++numberOfPages;
            }

            // A maximum of zero or less means no cap.
            if (maximumNumberOfPages > 0)
            {
                numberOfPages = Math.Min(numberOfPages, maximumNumberOfPages);
            }

            return numberOfPages;
        }

        private static string GetCssLocation(MitaLorClient client)
        {
            return string.Format("https://{0}/public/stylesheets/features-1.css", client.Domain);
        }

        /// <summary>
        /// Gets the card we started off with, except this is "detailed"
        /// off of being a table card (as opposed to the summary image)
        /// </summary>
        /// <param name="card">The card to get the detailed images from</param>
        /// <param name="client">The Melletra client to use, needed for fetching other stuff</param>
        /// <param name="maximumNumberOfCards">The maximum number of cards to return. -1 for all (if possible)</param>
        /// <param name="numberOfRows">The number of rows per card. -1 for default</param>
        /// <returns>Card information (including the image) for multiple cards based off of the 1 original summary card</returns>
        private static async Task<List<CardWithImage>> GetTableCards(CancellationToken token, CardWithOwner card, MitaLorClient client,
            long width, long height,
            List<Filter> pageFilters, int maximumNumberOfCards = -1, int numberOfRows = -1)
        {
            List<CardWithImage> cards = new List<CardWithImage>();

            //get the information off of the query string
            TableData data = await GetTableData(token, card, client, width, height,
                pageFilters, maximumNumberOfCards, numberOfRows);

            if (data != null)
            {
                // One summary is fetched for the whole card and set on every page image. When no
                // summary comes back, an empty Summary is used instead.
                SummaryValue summaryResponse = await client.Resources.GetTableCardSummaryAsync(token, card.GuarenteedCardId, pageFilters);

                //reduce the size of the font all of the cells in the card (this is because of how we're rendering)
                int cssFontScaling = 105;
                data.CssData.AddCssBlock("all", new CssBlock("table", new Dictionary<string, string>()
                {
                    { "font-size", string.Format("{0}%", cssFontScaling) }
                }));

                //add in the image
                int offset = 0;
                int pageCount = 1;
                // This uses the same paging rule as the Sumo loop. Each image gets
                // NumberOfRowsPerPage rows from offset, and stops once there are
                // TotalNumberOfPages images.
                while (offset <= data.Length)
                {
                    //create the images
                    Bitmap bmp = GetTableImage(GetFormattedHtml(data, offset, data.NumberOfRowsPerPage), width, height, pageCount,
                        data.TotalNumberOfPages, data.CssData, (pageFilters.Count > 0));
                    if (bmp != null)
                    {
                        CardImage cardImage = new CardImage();
                        cardImage.Image.Bitmap = pageFilters.Count > 0 ? ImageUtility.AddFilterIcon(bmp) : bmp;

                        CardWithImage cardWithImage = new CardWithImage();
                        cardWithImage.Card = card;
                        cardWithImage.CardImage = cardImage;
                        cardWithImage.CardImage.Summary = summaryResponse != null
                            && summaryResponse.Summary != null ? summaryResponse.Summary : new Summary();
                        cardWithImage.ImageWidth = width;
                        cardWithImage.ImageHeight = height;
                        cardWithImage.TableOffset = offset;
                        cardWithImage.TableCount = data.NumberOfRowsPerPage;

                        cards.Add(cardWithImage);
                    }

                    if (cards.Count >= data.TotalNumberOfPages)
                    {
                        break;
                    }

                    offset += data.NumberOfRowsPerPage;
                    ++pageCount;
                }
            }

            return cards;
        }
        #endregion

        #region HTML Parsing
        private static string GetMelletraTopOfPage(string cssLocation)
        {
            StringBuilder sb = new StringBuilder();

            // This opens the html element and the limit div. EncloseTableHtml or the Sumo footer
            // must close both.
            sb.Append(@"<html><head><link rel=""stylesheet"" type=""text/css"" href=""");
            sb.Append(cssLocation);
            sb.Append(@"""><style type=""text/css"">table { border-collapse: collapse; width: 100%; height: 100%; border: 1px solid #ddd; } th, td { text-align: left; padding: 0px; border: 1px solid #ddd; } tbody tr:nth-child(odd) { background-color: #bbb; } #limit { max-width: 100%; width: 100%; font-size: 100%; }</style></head><div id=""limit"">");

            return sb.ToString();
        }

        private static string EncloseTableHtml(string html, string cssLocation,
            int width = -1)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetMelletraTopOfPage(cssLocation));
            sb.Append(html);
            sb.Append(@"</div></html>");

            return sb.ToString();
        }

        private static TableData ParseHtml(string html)
        {
            TableData data = new TableData();
            data.HtmlHeader = GetString(html, 0, "<table");
            string tableHtml = GetString(html, data.HtmlHeader.Length, "</table>");
            // The footer runs from the end of the table section through "</html>" inclusive. With
            // the header and the table body, it rebuilds the whole document when a page's rows are
            // put back between them.
            data.HtmlFooter = GetString(html, data.HtmlHeader.Length + tableHtml.Length, "</html>", true);

            //the table and html header need to not have background colored
            data.HtmlHeader = ParseOutTitleAndSummaryNumber(data.HtmlHeader);

            string tableHeader = GetString(tableHtml, 0, "</tr>", true);
            // The server table carries a width="width" placeholder. Replacing it makes the table
            // fill the rendered image in both directions.
            data.HtmlHeader = string.Format("{0}{1}", data.HtmlHeader, tableHeader.Replace("width=\"width\"", "width=\"100%\" height=\"100%\""));

            bool odd = false;
            int tableStart = tableHeader.Length;
            string trEndTag = "</tr>";
            // The loop ends when no further "</tr>" is found: IndexOf then gives -1, so tableStart
            // becomes -1 + 5 = 4, which is below the header length for any real header row.
            // Changing how tableStart is advanced, or the loop test, changes how the loop stops.
            while (tableStart >= tableHeader.Length)
            {
                int index = tableHtml.IndexOf(trEndTag, tableStart, StringComparison.CurrentCultureIgnoreCase);
                // Only a closing tag found past the header row yields a data row. The text from
                // tableStart up to that tag, plus the tag itself, is one row.
                if (index >= tableHeader.Length)
                {
                    string row = string.Format("{0}{1}", tableHtml.Substring(tableStart, index - tableStart), trEndTag);
                    if (odd)
                    {
                        // Every second data row gets a light background written into its cells'
                        // inline style, so the stripes still show once the rows are split across
                        // pages. This needs each cell to open with exactly <td style=".
                        row = row.Replace(@"<td style=""", @"<td style=""background-color:#F9F9F9; ");
                    }
                    data.AddRow(row);
                }

                tableStart = index + trEndTag.Length;
                // The odd/even flag flips on every pass, including the last one that finds no row.
                // The first data row is never tinted.
                odd = !odd;
            }

            return data;
        }

        private static string ParseOutTitleAndSummaryNumber(string header)
        {
            //we don't care about the end of the html, we want everything up to kpi_chart
            header = GetString(header, 0, "<div ", false);
            // The header was cut just before the first div, so the limit and kpi_chart containers
            // are opened again here. The footer text taken from the original HTML is expected to
            // close them.
            header = string.Format(@"{0}<div id=""limit""><div class=""kpi_chart"">", header);

            return header;
        }

        private static string GetString(string html, int startPosition,
            string endTag, bool includeEndTag = false)
        {
            // An empty string is returned when the text is empty, the start is past the end, or
            // the tag is not found. The tag is matched ignoring case.
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }

            if (startPosition >= html.Length)
            {
                return "";
            }

            int endPos = html.IndexOf(endTag, startPosition,
                StringComparison.CurrentCultureIgnoreCase);
            if (endPos >= 0)
            {
                string ret = html.Substring(startPosition, endPos - startPosition);
                if (includeEndTag)
                {
                    return string.Format("{0}{1}", ret, endTag);
                }
                else
                {
                    return ret;
                }
            }

            return "";
        }
        #endregion
    }
}
