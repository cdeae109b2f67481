/*
 * Builds the list of page filters that apply to a card's data sources. GetDataSourcePageFilters
 * fetches a page's filters through the client and fans each filter that has no data source id out
 * into one copy per data source with a column the filter fits, as judged by FilterMatchesColumn.
 * GetPageFilters and GetDetailedCardFilters then drop filters that have no values. The card
 * variant also fetches the card's data source ids, keeps only filters bound to one of them through
 * GetFiltersSubset, and returns an empty list as soon as the token reports cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SellaLor.Model.Resource;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Rendering.Utility.Domain;

namespace Melletra.DotNetCore.Rendering.Utility
{
    public class FilterUtility
    {
        /// <summary>
        /// Operators that FilterMatchesColumn accepts for STRING columns; EQUALS and NOT_EQUALS are
        /// also in numOperators, so they fit both kinds of column.
        /// </summary>
        private static readonly string[] stringOperators = { "IN", "NOT_IN", "LIKE", "NOT_LIKE", "EQUALS", "NOT_EQUALS" };
        /// <summary>
        /// Operators accepted for DATE, DATETIME, DECIMAL, DOUBLE and LONG columns.
        /// </summary>
        private static readonly string[] numOperators = { "BETWEEN", "GREATER_THAN", "GREATER_THAN_EQUALS_TO", "LESS_THAN", "LESS_THAN_EQUALS_TO", "EQUALS", "NOT_EQUALS" };

        /// <summary>
        /// Blocks on the async fetch through Result, then flattens lazily. A filter that has a data
        /// source id passes through unchanged. A filter without one becomes one new Filter for each
        /// data source in DataSourceList that has a matching column. That copy shares the same
        /// Values list instance. If no source matches, the filter disappears from the result.
        /// </summary>
        public static IEnumerable<Filter> GetDataSourcePageFilters(MitaLorClient melletraClient, long pageId)
        {
            Filters pageFilters = melletraClient.GetPageFiltersAsync(pageId).Result;
            return pageFilters.FilterList.SelectMany(f =>
            {
                if (String.IsNullOrEmpty(f.DataSourceId))
                {
                    // For example, a filter on "Region" with operand IN and no id, on a page whose
                    // two data sources both have a STRING "Region" column, yields two filters, one
                    // for each source id.
                    return pageFilters.DataSourceList.Where(ds => ds.ColumnList.Exists(c => FilterMatchesColumn(f, c))).Select(ds => new Filter { DataSourceId = ds.Id, Column = f.Column, Operand = f.Operand, Values = f.Values });
                }
                else
                {
                    return new List<Filter> { f };
                }
            });
        }

        public static IEnumerable<Filter> GetFiltersSubset(List<Filter> pageFilters, IEnumerable<CardDataSource> cardDataSourceList)
        {
            // Projects the card data sources to their ids and reuses the string-id overload.
            return GetFiltersSubset(pageFilters, cardDataSourceList.Select(d => d.Id));
        }

        public static IEnumerable<Filter> GetFiltersSubset(List<Filter> pageFilters, IEnumerable<string> dataSources)
        {
            // Lazy; keeps the order of pageFilters and the filters whose DataSourceId appears in
            // dataSources.
            return pageFilters.Where(f => dataSources.Contains(f.DataSourceId));
        }
        public static IEnumerable<Filter> GetFiltersSubset(List<Filter> pageFilters, CardDataSources cardDataSources)
        {
            // A null wrapper or a null list counts as no data sources, so the result is empty.
            List<CardDataSource> cardDataSourceList = (cardDataSources == null || cardDataSources.DataSources == null) ? new List<CardDataSource>() : cardDataSources.DataSources;

            return GetFiltersSubset(pageFilters, cardDataSourceList);
        }

        /// <summary>
        /// Returns an empty list when filtering is off or when pageId does not parse as a long,
        /// e.g. "12a". Otherwise it returns the page's filters without null entries and without
        /// filters whose Values are null or empty.
        /// </summary>
        public static List<Filter> GetPageFilters(string pageId, bool applyPageFilters, MitaLorClient melletraClient, System.Threading.CancellationTokenSource token)
        {
            if (!applyPageFilters)
            {
                return new List<Filter>();
            }

            if (!long.TryParse(pageId, out long pageIdLong))
            {
                return new List<Filter>();
            }

            List<Filter> pageFilters = GetDataSourcePageFilters(melletraClient, pageIdLong).ToList();
            return pageFilters.Where(f => f != null && f.Values != null && f.Values.Count > 0).ToList();
        }

        public static async Task<List<Filter>> GetDetailedCardFilters(CardWithImage card, MitaLorClient melletraClient, System.Threading.CancellationTokenSource token)
        {
            return await GetDetailedCardFilters(card.Card.PageId, card.Card.CardId, card.Card.ApplyFilters, melletraClient, token);
        }

        /// <summary>
        /// Fetches the page filters synchronously first, and fetches the card's data sources only
        /// if there are any. Cancellation is checked after each fetch and before each data source
        /// id. It returns cardFilters as it stands at that point, which is still empty. Null
        /// entries are skipped, and duplicate ids do no harm because they are only used for
        /// Contains.
        /// </summary>
        public static async Task<List<Filter>> GetDetailedCardFilters(string pageId, long cardId, bool applyFilters, MitaLorClient melletraClient, System.Threading.CancellationTokenSource token)
        {
            List<Filter> cardFilters = new List<Filter>();

            if (applyFilters)
            {
                // A pageId that is not numeric gives no page filters, so the result is empty.
                List<Filter> pageFilters = (long.TryParse(pageId, out long pageIdLong)) ? GetDataSourcePageFilters(melletraClient, pageIdLong).ToList() : new List<Filter>();

                if (token.IsCancellationRequested)
                {
                    return cardFilters;
                }

                if (pageFilters != null && pageFilters.Count > 0)
                {
                    List<CardDataSources> dataSources = await melletraClient.GetCardsDataSourcesAsync(new List<long> { cardId }, token.Token);

                    if (token.IsCancellationRequested)
                    {
                        return cardFilters;
                    }

                    if (dataSources != null && dataSources.Count > 0)
                    {
                        List<string> dataSourceIds = new List<string>();
                        foreach (CardDataSources cardDataSources in dataSources)
                        {
                            if (cardDataSources != null && cardDataSources.DataSources != null && cardDataSources.DataSources.Count > 0)
                            {
                                foreach (CardDataSource cardDataSource in cardDataSources.DataSources)
                                {
                                    if (token.IsCancellationRequested)
                                    {
                                        return cardFilters;
                                    }
                                    if (cardDataSource != null)
                                    {
                                        dataSourceIds.Add(cardDataSource.Id);
                                    }

                                }
                            }

                        }

                        // With no collected ids, cardFilters stays empty.
                        if (dataSourceIds.Count > 0)
                        {
                            cardFilters = GetFiltersSubset(pageFilters, dataSourceIds).ToList();
                        }
                    }
                }
            }
            // Applies the same value check as GetPageFilters to the subset.
            return cardFilters.Where(f => f != null && f.Values != null && f.Values.Count > 0).ToList();
        }

        /// <summary>
        /// A filter fits a column only when the names are equal (ordinal, case-sensitive) and every
        /// non-empty value is valid for the column type under an allowed operator. For example, a
        /// LONG column with BETWEEN and values "1" and "10" gives true. Values "1" and "x" give
        /// false, because "x" fails long.TryParse.
        /// </summary>
        public static bool FilterMatchesColumn(Filter pageFilter, Column column)
        {
            // Empty or null value strings are ignored; a filter whose values are all empty never
            // matches, and neither does a null Values list.
            if (pageFilter.Column != column.Name || pageFilter.Values == null || pageFilter.Values.Where(v => !String.IsNullOrEmpty(v)).Count() == 0)
            {
                return false;
            }

            return pageFilter.Values.Where(v => !String.IsNullOrEmpty(v)).All(v =>
            {
                bool match = false;
                // A type not listed here leaves match false, as NONE does. The DateTime, decimal
                // and double parses use the current culture.
                switch (column.Type)
                {
                    case "DATE":
                    case "DATETIME":
                        match = numOperators.Contains(pageFilter.Operand) && DateTime.TryParse(v, out DateTime d);
                        break;
                    case "DECIMAL":
                        match = numOperators.Contains(pageFilter.Operand) && decimal.TryParse(v, out decimal d0);
                        break;
                    case "DOUBLE":
                        match = numOperators.Contains(pageFilter.Operand) && double.TryParse(v, out double d1);
                        break;
                    case "LONG":
                        match = numOperators.Contains(pageFilter.Operand) && long.TryParse(v, out long l);
                        break;
                    case "NONE":
                        match = false;
                        break;
                    case "STRING":
                        // For STRING columns only the operand is checked; any non-empty value
                        // passes.
                        match = stringOperators.Contains(pageFilter.Operand);
                        break;
                }
                return match;
            });
        }
    }
}
