/*
 * Static helpers that read paged admin listings of pages, datasets and cards from the client and
 * gather every page into one result. Each method asks for limit items at the current offset,
 * appends them, and stops once offset plus limit reaches the total that the server reports, moving
 * offset forward by limit each time. The offset only advances while limit is positive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melletra.DotNetCore.Connections.Client;
using SellaLor.Model.Data;
using SellaLor.Model.Resource;

namespace SylaTra.Utilities
{
    public class AdminSummaryUtil
    {
        /// <summary>
        /// Pages through the admin summary until the next offset reaches the total; e.g. total 120
        /// and limit 50 requests offsets 0, 50, 100.
        /// </summary>
        public static async System.Threading.Tasks.Task<PageAdminSummary> GetPageSummaries(MitaLorClient client, CancellationToken token = default(CancellationToken), int limit = 50, int offset = 0)
        {
            var retval = new PageAdminSummary();
            // The limit only sets the starting capacity of the list. The list grows as each page
            // is added.
            retval.PageAdminSummaries = new List<PageSummary>(limit);

            var keepProcessing = true;
            do
            {
                var pageSummaries = await client.GetPageAdminSummary(limit, offset, token);
                // A null response, or one without a total, ends paging and returns whatever was
                // gathered from earlier pages.
                if (pageSummaries == null || !pageSummaries.TotalPageCount.HasValue)
                {
                    return retval;
                }
                
                retval.PageAdminSummaries.AddRange(pageSummaries.PageAdminSummaries);

                if (offset + limit >= pageSummaries.TotalPageCount.Value)
                {
                    keepProcessing = false;
                }

                offset += limit;
            }
            while (keepProcessing);

            return retval;
        }

        public static async System.Threading.Tasks.Task<List<Datasource>> GetDatasources(MitaLorClient client, CancellationToken token = default(CancellationToken), int limit = 50, int offset = 0)
        {
            var cont = true;
            var rv = new List<Datasource>();

            do
            {
                // Unlike the page and card helpers, this method does not check the response or its
                // total for null. Paging depends on Metadata.TotalDatasourceCount being present.
                // Example: a total of 0 with limit 50 makes one request, because 0 + 50 >= 0.
                var datasetPage = await client.GetDatasetCollectionAsync(limit, offset, token);
                rv.AddRange(datasetPage.DataSources);

                if (offset + limit >= datasetPage.Metadata.TotalDatasourceCount)
                {
                    cont = false;
                }

                offset += limit;
            }
            while (cont);

            return rv;
        }

        public static async System.Threading.Tasks.Task<CardAdminSummary> GetCardSummaries(MitaLorClient client, CancellationToken token = default(CancellationToken), int limit = 50, int offset = 0)
        {
            var rv = new CardAdminSummary();
            var cont = true;
            do
            {
                var cardSummaries = await client.GetCardAdminSummary(limit, offset, token);

                // Each page's cards are appended before the stop check, so the last page is always
                // included.
                rv.CardAdminSummaries.AddRange(cardSummaries.CardAdminSummaries);

                // With no total reported, paging stops after this page.
                if (!cardSummaries.TotalCardCount.HasValue || offset + limit >= cardSummaries.TotalCardCount.Value)
                {
                    cont = false;
                }

                offset += limit;
            }
            while (cont);

            return rv;
        }
    }
}
