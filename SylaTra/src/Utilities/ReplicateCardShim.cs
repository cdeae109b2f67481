/*
 * Copies cards from one server connection to another, either creating new cards (replicate) or
 * overwriting existing ones (sync). For each card it reads the source definition and pairs the
 * card's dataset with a destination dataset. It then maps beast-mode formula ids to destination
 * ids or fresh ids, rewrites the definition's ids through a JSON round trip, and writes the result
 * with the destination client. Drill cards in the source card's drill path are then handled the
 * same way, so both paths recurse through nested drill paths. The destination dataset list is
 * fetched once and cached for the object's lifetime, and the shared cancellation token is checked
 * between server calls.
 */
namespace SylaTra.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using SellaLor.Model.Data;
    using SellaLor.Model.Resource;
    using SellaLor.Model.Resource.cardkpi;

    using Melletra.DotNetCore.Connections.Client;
    using Melletra.DotNetCore.Connections.Exceptions;
    using Melletra.DotNetCore.CheckForNewerVersion;

    using Newtonsoft.Json;

    public class ReplicateCardShim 
    {

        private readonly MitaLorClient _sourceclient;
        private readonly MitaLorClient _destclient;
        private readonly CancellationToken _token;
        private readonly Action<string> _logger;
        private readonly Action<string> _updateProgressBar;
        /// <summary>
        /// Destination dataset list, filled on first use by GetAllDestDatasources and not refreshed
        /// afterwards, so datasets created at the destination after that call are not seen.
        /// </summary>
        private List<SellaLor.Model.Data.Datasource> _alldestdatasources;

        /// <summary>
        /// Loads the destination datasources lazily and caches them. If the loader returns null,
        /// the field stays null and the next call fetches again.
        /// </summary>
        private async Task<List<SellaLor.Model.Data.Datasource>> GetAllDestDatasources()
        {
            if (this._alldestdatasources == null)
            {
                this._alldestdatasources = await AdminSummaryUtil.GetDatasources(_destclient, _token);
            }

            return this._alldestdatasources;
        }

        /// <summary>
        /// Stores both clients, the cancellation token and two callbacks: logger receives error
        /// lines and updateProgressBar receives status text. Both callbacks are invoked directly,
        /// so they must be non-null.
        /// </summary>
        public ReplicateCardShim(
            MitaLorClient sourceclient,
            MitaLorClient destclient,
            CancellationToken token,
            Action<string> logger, 
            Action<string> updateProgressBar
            )
        {

            _sourceclient = sourceclient;
            _destclient = destclient;
            _token = token;
            _logger = logger;
            _updateProgressBar = updateProgressBar;
        }

        /// <summary>
        /// Replicates each source card onto the destination page and returns how many gave a
        /// non-null response. Cards whose dataset cannot be paired are logged and skipped, so with
        /// five ids and one unmatched dataset the result is at most four. Exceptions that
        /// ReplicateCard does not catch end the loop.
        /// </summary>
        public async Task<int> ReplicateCards(List<long> cardIds, long destinationPageId)
        {

            int total = 0;

            foreach (var cardId in cardIds)
            {

                var cardDatasets = await _sourceclient.GetCardDatasetAsync(cardId.ToString(), _token);

                // Only the card's first datasource is used, so a card reading from several
                // datasets is paired by its first one alone.
                var dataset = cardDatasets.Datasources.FirstOrDefault();
                if (null == dataset)
                {
                    _logger($"could not find dataset for card {cardId}");
                    continue;
                }

                var allDestDatasources = await GetAllDestDatasources();

                // FirstOrDefault returns null when no destination dataset has the same name
                // (exact, case-sensitive); that card is logged and skipped.
                var destDataset = allDestDatasources.FirstOrDefault((x)=> x.Name == dataset.Name);
                if (null == destDataset)
                {
                    _logger($"could not find destination dataset \"{dataset.Name}\" for card {cardId}");
                    continue;
                }

                // From here on the datasets are identified by id, not by name.
                var cardResult = await ReplicateCard(cardId.ToString(), dataset.Id, destDataset.Id, destinationPageId);

                if (cardResult != null)
                {
                    total++;
                }
            }
            
            return total;
        }


        /// <summary>
        /// Creates a copy of one source card on the destination and returns the create response. It
        /// returns null on cancellation, when creation keeps failing, or when any drill card fails.
        /// A non-null parentUrn makes the copy a drill card of that destination card;
        /// ReplicateDrillCards passes it when recursing.
        /// </summary>
        public async Task<CardEditResponse> ReplicateCard(string sourceCardId, string sourceDatasetId, string destinationDatasetId, long? destinationPageId = null, long? parentUrn = null)
        {
            var sourceCard = await _sourceclient.GetEditCardAsync(sourceCardId,null, _token);

            // The new definition starts from the source card's definition and is edited in place
            // before being sent.
            UpdateCardKpiDefinition updatedDestinationCard = new UpdateCardKpiDefinition(sourceCard.Definition);

            foreach (var format in updatedDestinationCard.ConditionalFormats.CardFormats)
            {
                // Make sure the cardId is cleared and will be set with the new cardID on creation
                format.CardId = null;
            }

            _updateProgressBar("Getting destination dataset...");
            DatasourceV3 destDataset = await _destclient.GetDatasetV3Async(destinationDatasetId, _token);

            // Once cancellation is requested the method returns null without creating anything.
            if (_token.IsCancellationRequested) return null;

            _updateProgressBar("Updating Beast Modes...");
            // Maps each source formula id to the id it must have at the destination;
            // UpdateDatasetAndFormulaIds applies the map as text replacement. Dictionary.Add
            // throws ArgumentException if the same source id is added twice, including once here
            // and again among the card formulas.
            var beastrewrite = new Dictionary<string, string>();

            // Dataset-level formulas are matched only when the destination dataset reports
            // calculations. Otherwise none of them gets a mapping, and their source ids stay in
            // the definition.
            if (destDataset?.DataSetProperties?.formulas?.Calculations != null)
            {
                foreach (FormulaEntry entry in updatedDestinationCard.Formulas.DataSourceUpdatedFormulas)
                {
                    bool isfound = false;

                    foreach (Calculation calc in destDataset.DataSetProperties.formulas.Calculations)
                    {
                        // The match is by exact, case-sensitive name, and the first destination
                        // calculation with that name supplies the id. An unmatched formula gets a
                        // new id: for example, a source "Margin" with no destination "Margin" maps
                        // to calculation_ followed by a fresh GUID.
                        if (calc != null && calc.Name.Equals(entry.Name))
                        {
                            beastrewrite.Add(entry.Id, calc.Id);
                            isfound = true;
                            break;
                        }
                    }

                    if (!isfound)
                    {
                        beastrewrite.Add(entry.Id, GetRandomFormulaId());
                    }
                }
            }

            _updateProgressBar("Updating slicers...");
            // Every slicer is pointed at the destination dataset directly; the subscription
            // fix-ups later do not touch slicers.
            if (updatedDestinationCard.Slicers != null && updatedDestinationCard.Slicers.Count > 0)
            {
                foreach(var x in updatedDestinationCard.Slicers)
                {
                    x.DataSourceId = destinationDatasetId;
                }
            }

            // Card-level formulas always get a fresh id here, even when a formula with the same
            // name exists at the destination.
            foreach (FormulaEntry entry in updatedDestinationCard.Formulas.CardFormulas)
            {
                beastrewrite.Add(entry.Id, GetRandomFormulaId());

            }

            if (_token.IsCancellationRequested) return null;

            // The destination schema is needed so that columns the destination dataset lacks can
            // be dropped from the definition.
            var schema = await _destclient.GetSchemaAsync(destinationDatasetId, _token);

            updatedDestinationCard = UpdateDatasetAndFormulaIds(updatedDestinationCard, beastrewrite, sourceDatasetId, destinationDatasetId, schema);

            if (_token.IsCancellationRequested) return null;

            CardEditResponse response = null;
            bool shouldRetry = true; //<-- to retry status code 500's that keep happening with create and update card
            // Creation is tried up to six times. Each HttpRequestException is checked against
            // retrycount, which is then decremented. Only when it is already below 1, after five
            // failures each followed by a one-second pause, is the error logged and null returned.
            // Exceptions of other types are not caught here and leave the method.
            int retrycount = 5;
            int attemptCount = 1;

            do
            {
                try
                {
                    if (_token.IsCancellationRequested) return null;


                    if (attemptCount == 1)
                    {
                        _updateProgressBar("Creating Card (Attempt 1)...");
                    }

                    response = await _destclient.CreateCardAsync(updatedDestinationCard, parentUrn, destinationPageId, _token);

                    shouldRetry = false;
                }
                catch (System.Net.Http.HttpRequestException ex)
                {
                    if (retrycount-- < 1)
                    {
                        _updateProgressBar($"An error occurred: Creating Card (Attempt {++attemptCount})...");
                        string output = $"ERROR - Error occurred with Melletra while copying card with id \"{sourceCardId}\" - Error message {ex.Message}";
                        // A 400 message mentioning an invalid formula gets an extra hint, since
                        // unmatched beast modes are the usual cause.
                        if (ex.Message.Contains("400") && ex.Message.Contains("invalid formula"))
                        {
                            output = $"{output}  This usually indicates that there are beast modes associated with the source dataset that do not exist in the destination dataset.";
                        }
                        _logger(output);
                        return null;
                    }
                    await Task.Delay(1000);
                }
            }
            while (shouldRetry);

            if (response != null)
            {
                try
                {
                    // Drill cards are copied only after the parent exists, because each one is
                    // created with the new card's id as its parent. A failure here returns null
                    // even though the parent card was already created.
                    List<string> drillPathCards = await this.GetDrillIdsInOrder(sourceCardId, _sourceclient);
                    foreach (string cardId in drillPathCards)
                    {
                        if (_token.IsCancellationRequested) return null;
                        _updateProgressBar($"Replicating drill card \"{cardId}\"...");
                        await ReplicateDrillCards(cardId, response.Id, sourceDatasetId, destinationDatasetId, destinationPageId);
                    }
                }
                catch (Exception ex)
                {
                    _logger($"ERROR - Error while copying drill card referenced by card \"{sourceCardId}\" - Error message:{ex.Message}");
                    return null;
                }
            }

            return response;
        }

        /// <summary>
        /// Returns the drill-path card ids of the given card in the order the server lists them,
        /// joining the paths of every card returned. The list is empty, not null, for an empty id,
        /// no result or no drill path.
        /// </summary>
        private async Task<List<string>> GetDrillIdsInOrder(string cardId, MitaLorClient client)
        {
            List<string> retval = new List<string>();
            if (!string.IsNullOrEmpty(cardId))
            {
                List<string> cardIds = new List<string>(1) { cardId };
                List<SellaLor.Model.Resource.Card.Part> parts = new List<SellaLor.Model.Resource.Card.Part>(3) { SellaLor.Model.Resource.Card.Part.Datasources_v2, SellaLor.Model.Resource.Card.Part.Metadata, SellaLor.Model.Resource.Card.Part.Properties };
                List<SellaLor.Model.Resource.Card> cardResult = await client.Resources.GetCardsAsync(this._token, cardIds, parts);
                if (cardResult != null && cardResult.Count > 0)
                {
                    foreach (SellaLor.Model.Resource.Card c in cardResult)
                    {
                        if (c != null && c.DrillPath != null && c.DrillPath.ids != null && c.DrillPath.ids.Count > 0)
                        {
                            retval.AddRange(c.DrillPath.ids);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// True only when the schema has at least one column and the column's name matches a schema
        /// column, ignoring case under the current culture. A null or empty schema therefore
        /// reports every column as missing.
        /// </summary>
        private bool SchemaContainsColumn(SellaLor.Model.Data.Schema schema, SelectColumn column)
        {
            bool retval = false;
            if (schema != null && schema.Columns != null && schema.Columns.Count > 0 && column != null && !String.IsNullOrEmpty(column.Column))
            {
                foreach (SellaLor.Model.Data.Schema.Column c in schema.Columns)
                {
                    if(c!=null && c.Name.Equals(column.Column, StringComparison.CurrentCultureIgnoreCase))
                    {
                        retval = true;
                        break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns a new definition with the source dataset id and every mapped formula id
        /// replaced, then adjusts each subscription. Columns, sort entries and group-by entries are
        /// moved to the subscription's dataset, and calendar entries get no dataset. Plain columns
        /// missing from the destination schema are removed, and filters lose their dataset id.
        /// </summary>
        protected UpdateCardKpiDefinition UpdateDatasetAndFormulaIds(UpdateCardKpiDefinition updatedDestinationCard, Dictionary<string, string> formulaIdMap, string sourceDatasetId, string destinationDatasetId, SellaLor.Model.Data.Schema destinationSchema)
        {
            /**
             * To reduce the amount of mapping necessary by each criteria (i.e. 'x-axis,' 'y-axis,' etc.)
             * we'll serialize the updated card, replace the old id's with the updated id's, the deserialize
             * the card again at the end. This reduces the amount of code needed.
             */
            

            string stringCard = JsonConvert.SerializeObject(updatedDestinationCard);
            // Replace works on the whole JSON text, so every occurrence of the source dataset id
            // changes, wherever it appears in the definition.
            stringCard = stringCard.Replace(sourceDatasetId, destinationDatasetId);
            
            // Each key is replaced throughout the text, one mapping after another, in dictionary
            // enumeration order.
            foreach (var kvp in formulaIdMap)
            {
                stringCard = stringCard.Replace(kvp.Key, kvp.Value);
            }

            UpdateCardKpiDefinition replacedCard = JsonConvert.DeserializeObject<UpdateCardKpiDefinition>(stringCard);


            // Columns to drop are collected first and removed after the loop, because removing
            // from subsc.Columns while enumerating it throws InvalidOperationException.
            List<SelectColumn> toPurge = new List<SelectColumn>();

            foreach (Subscription subsc in replacedCard.Subscriptions.Values)
            {
                foreach (SelectColumn col in subsc.Columns)
                {
                    if (col.HasCalendar.HasValue && col.HasCalendar.Value)
                    {
                        col.DataSourceId = null;
                    }
                    else if (subsc.DataSourceId != col.DataSourceId)
                    {
                        col.DataSourceId = subsc.DataSourceId;
                    }

                    // A column is dropped only when it has no mapping, no formula id and no
                    // same-named column in the destination schema; mapped and formula columns
                    // always stay.
                    if (String.IsNullOrEmpty(col.Mapping) && String.IsNullOrEmpty(col.FormulaId) && !SchemaContainsColumn(destinationSchema, col))
                    {
                        toPurge.Add(col);
                    }
                }

                foreach(SelectColumn col in toPurge)
                {
                    subsc.Columns.Remove(col);
                }
                // The list is cleared so the next subscription starts with no pending removals.
                toPurge.Clear();

                foreach (SortColumn scol in subsc.OrderBy)
                {
                    if (scol.HasCalendar.HasValue)
                    {
                        if (scol.HasCalendar.Value)
                        {
                            scol.DataSourceId = null;
                            continue;
                        }
                    }
                    if (subsc.DataSourceId != scol.DataSourceId)
                    {
                        scol.DataSourceId = subsc.DataSourceId;
                    }
                }

                foreach (GroupByColumn gcol in subsc.GroupBy)
                {
                    if (gcol.HasCalendar.HasValue)
                    {
                        if (gcol.HasCalendar.Value)
                        {
                            gcol.DataSourceId = null;
                            continue;
                        }
                    }

                    if (subsc.DataSourceId != gcol.DataSourceId)
                    {
                        gcol.DataSourceId = subsc.DataSourceId;
                    }
                }

                // Every filter's dataset id is cleared, whether or not it is calendar based.
                foreach (CardKpiFilter filt in subsc.Filters)
                {
                   if(filt.DataSourceId!=null)
                   {
                        filt.DataSourceId = null;
                   }
                }
            }

            return replacedCard;
        }

        /// <summary>
        /// Pairs source and destination ids by position, syncs each pair and returns how many
        /// succeeded. Zip stops at the shorter sequence, so with three source ids and two
        /// destination ids the third source card is ignored. A repeated source id makes
        /// ToDictionary throw ArgumentException before any card is synced.
        /// </summary>
        public async Task<int> SyncCards(IEnumerable<long> sourceIds, IEnumerable<long> destIds)
        {
            int total = 0;
            var map = sourceIds.Zip(destIds, (x, y) => new { x, y })
                .ToDictionary(k => k.x, v => v.y);

            foreach(var kvp in map)
            {
                var result = await SyncCard(kvp.Key.ToString(), kvp.Value.ToString());

                if (result != null)
                {
                    total++;
                }
            }

            return total;
        }

        /// <summary>
        /// Finds the source card's first dataset and the destination dataset with exactly the same
        /// name, then syncs using their ids. If either lookup fails, an error is logged and null
        /// returned.
        /// </summary>
        public async Task<CardEditResponse> SyncCard(string sourceCardId, string destinationCardId)
        {
            
            var sourceCardDatasets = await _sourceclient.GetCardDatasetAsync(sourceCardId, _token);

            var dataset = sourceCardDatasets.Datasources.FirstOrDefault();

            if (null == dataset)
            {
                _logger($"ERROR - Could not find dataset for card {sourceCardId}");
                return null;
            }

            // Find returns null when no name matches; that card is logged and skipped.
            var destDataset = (await GetAllDestDatasources()).Find((x) => x.Name == dataset.Name);
            if (null == destDataset)
            {
                _logger($"ERROR - Could not find destination dataset \"{dataset.Name}\" for card {sourceCardId}");
                return null;
            }

            return await SyncCard(sourceCardId, destinationCardId, dataset.Id, destDataset.Id);
        }

        /// <summary>
        /// Overwrites an existing destination card with the source card's definition and returns
        /// the update response, or null on cancellation or error. Unlike ReplicateCard, formulas
        /// are matched against the destination card's own formulas rather than the dataset's
        /// calculations, so existing beast modes keep their ids.
        /// </summary>
        public async Task<CardEditResponse> SyncCard(string sourceCardId, string destinationCardId, string sourceDatasetId, string destinationDatasetId)
        {
            _updateProgressBar("Looking up source card...");
            var sourceCard = await _sourceclient.GetEditCardAsync(sourceCardId, null, _token);

            _updateProgressBar("Looking up destination card...");
            CardEditResponse destinationCard;
            try
            {
                destinationCard = await _destclient.GetEditCardAsync(destinationCardId, null, _token);
            }
            catch (Exception)
            {
                if (_token.IsCancellationRequested) return null;

                destinationCard = await _destclient.GetEditCardAsync(null, destinationDatasetId, _token);
            }

            if (_token.IsCancellationRequested) return null;

            _updateProgressBar("Updating Beast Modes...");
            UpdateCardKpiDefinition updatedDestinationCard = new UpdateCardKpiDefinition(sourceCard.Definition);

            if (updatedDestinationCard.ConditionalFormats != null && updatedDestinationCard.ConditionalFormats.CardFormats != null && updatedDestinationCard.ConditionalFormats.CardFormats.Count > 0)
            {
                foreach (var format in updatedDestinationCard.ConditionalFormats.CardFormats)
                {
                    // Conditional formats are pinned to the destination card; long.Parse throws
                    // FormatException if destinationCardId is not numeric.
                    format.CardId = long.Parse(destinationCardId);
                }
            }

            var beastrewrite = new Dictionary<string, string>();
            if (updatedDestinationCard.Formulas != null && updatedDestinationCard.Formulas.DataSourceUpdatedFormulas != null && updatedDestinationCard.Formulas.DataSourceUpdatedFormulas.Count > 0)
            {
                foreach (FormulaEntry entry in updatedDestinationCard.Formulas.DataSourceUpdatedFormulas)
                {
                    bool isfound = false;

                    // A same-named formula keeps the destination id: source id A and destination
                    // id B for "Margin" map A to B. An unmatched formula gets a fresh calculation_
                    // id.
                    foreach (FormulaEntry origdestentry in destinationCard.Definition.Formulas)
                    {
                        if (entry.Name == origdestentry.Name)
                        {
                            beastrewrite.Add(entry.Id, origdestentry.Id);
                            isfound = true;
                            break;
                        }
                    }

                    if (!isfound)
                    {
                        beastrewrite.Add(entry.Id, GetRandomFormulaId());
                    }
                }
            }

            _updateProgressBar("Updating slicers...");
            if (updatedDestinationCard.Slicers != null && updatedDestinationCard.Slicers.Count>0)
            {
                foreach (var x in updatedDestinationCard.Slicers)
                {
                    x.DataSourceId = destinationDatasetId;
                }
            }

            if (updatedDestinationCard.Formulas != null && updatedDestinationCard.Formulas.CardFormulas != null && updatedDestinationCard.Formulas.CardFormulas.Count > 0)
            {
                foreach (FormulaEntry entry in updatedDestinationCard.Formulas.CardFormulas)
                {
                    bool isfound = false;

                    foreach (FormulaEntry origdestentry in destinationCard.Definition.Formulas)
                    {
                        if (entry.Name == origdestentry.Name)
                        {
                            // A same-named card formula takes its destination id. When the ids
                            // already match, no mapping is needed.
                            if (entry.Id != origdestentry.Id)
                            {
                                beastrewrite.Add(entry.Id, origdestentry.Id);
                            }

                            isfound = true;
                            break;
                        }
                    }

                    if (!isfound)
                    {
                        beastrewrite.Add(entry.Id, GetRandomFormulaId());
                    }
                }
            }

            CardEditResponse response = null;
            // Schema lookup, id rewriting and the update share one try, so any failure is logged
            // with the source card id and returns null. Only non-HTTP exceptions get the
            // invalid-formula hint.
            try
            {

                var schema = await _destclient.GetSchemaAsync(destinationDatasetId, _token);

                updatedDestinationCard = UpdateDatasetAndFormulaIds(updatedDestinationCard, beastrewrite, sourceDatasetId, destinationDatasetId, schema);

                _updateProgressBar($"Synchronizing card \"{sourceCardId}\"...");
                response = await _destclient.UpdateCardAsync(updatedDestinationCard, destinationCardId, _token);
                if (response != null)
                {
                    // The table-drill setting is sent by a separate call after a successful
                    // update, using the value from the rewritten definition.
                    await this._destclient.Resources.AllowTableDrillAsync(this._token, destinationCardId, updatedDestinationCard.AllowTableDrill);
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                _logger($"ERROR - Error occurred with Melletra while synchronizing card with id {sourceCardId} - Error message {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                string output = $"ERROR - Error while synchronizing card with id {sourceCardId} - Error message:{ex.Message}";
                if (ex.Message.Contains("400") && ex.Message.Contains("invalid formula"))
                {
                    output = $"{output}  This usually indicates that there are beast modes associated with the source dataset that do not exist in the destination dataset.";
                }
                _logger(output);
                return null;
            }

            if (response != null)
            {
                // Set once any drill card has been handled; it triggers a second update of the
                // parent below.
                bool updatedDrillPath = false;
                try
                {
                    List<string> drillPathCards = await this.GetDrillIdsInOrder(sourceCardId, _sourceclient);
                    // Drill cards pair by position with the destination card's own drill path; one
                    // with no counterpart there is copied under the destination card.
                    List<string> destDrillPathCards = await this.GetDrillIdsInOrder(destinationCardId, _destclient);
                    
                    foreach (string cardId in drillPathCards)
                    {
                        if (_token.IsCancellationRequested) return null;
                        _updateProgressBar($"Synchronizing drill card \"{cardId}\"...");
                        // The position comes from IndexOf, which finds the first occurrence, so a
                        // repeated id pairs with the destination card at its first position. For
                        // example, source path [a, b, c] against destination [x, y] syncs a into x
                        // and b into y, and replicates c under the updated parent.
                        int index = drillPathCards.IndexOf(cardId);
                        if (index < destDrillPathCards.Count)
                        {
                            await this.SyncDrillCards(cardId, long.Parse(destDrillPathCards[index]), sourceDatasetId, destinationDatasetId);
                        }
                        else
                        {
                            await this.ReplicateDrillCards(cardId, response.Id, sourceDatasetId, destinationDatasetId);
                        }
                        updatedDrillPath = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger($"ERROR - Error while copying drill card referenced by card \"{sourceCardId}\" - Error message:{ex.Message}");
                    return null;
                }

                // Once the drill path has been touched, the parent is updated again with the same
                // definition and table drill is sent again.
                if (updatedDrillPath)
                {
                    response = await _destclient.UpdateCardAsync(updatedDestinationCard, destinationCardId, _token);
                    if (response != null)
                    {
                        await this._destclient.Resources.AllowTableDrillAsync(this._token, destinationCardId, updatedDestinationCard.AllowTableDrill);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Copies one drill card as a child of destCardId. A drill card on the parent's source
        /// dataset reuses the parent's destination dataset; any other dataset is found by name,
        /// ignoring case, unlike the exact match used for top-level cards. ReplicateCard with
        /// parentUrn then recurses into the drill card's own drill path. Exceptions are rethrown to
        /// the caller, which logs them, and a null dataset response returns null.
        /// </summary>
        protected async Task<CardEditResponse> ReplicateDrillCards(string drillCardId, long destCardId, string sourceDatasetId, string destinationDatasetId,
            long? destPageId = null)
        {
            var drillCardDatasets = await _sourceclient.GetCardDatasetAsync(drillCardId, _token);
            if (drillCardDatasets != null)
            {
                var dataset = drillCardDatasets.Datasources.FirstOrDefault();
                if (null == dataset)
                {
                    _logger($"ERROR - Could not find any dataset associated to drill card: {drillCardId}");
                    return null;
                }

                string overriddenDestinationDatasetId = null;

                if (dataset.Id == sourceDatasetId)
                {
                    overriddenDestinationDatasetId = destinationDatasetId;
                }
                else
                {
                    var destDataset = (await GetAllDestDatasources()).FirstOrDefault(x => (!String.IsNullOrEmpty(x.Name) && x.Name.Equals(dataset.Name, StringComparison.CurrentCultureIgnoreCase)));

                    if (destDataset == null)
                    {
                        _logger($"ERROR - Dataset \"{dataset.Name}\" could not be found at the destination for drill card: {drillCardId}");
                        return null;
                    }
                    overriddenDestinationDatasetId = destDataset.Id;
                }

                try
                {
                    return await ReplicateCard(drillCardId, dataset.Id, overriddenDestinationDatasetId, destPageId, parentUrn: destCardId);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return null;
        }

        /// <summary>
        /// Counterpart of ReplicateDrillCards for an existing drill card. It pairs datasets the
        /// same way, then calls SyncCard with destCardId as the card to overwrite, which in turn
        /// syncs that card's own drill path.
        /// </summary>
        protected async Task<CardEditResponse> SyncDrillCards(string drillCardId, long destCardId, string sourceDatasetId, string destinationDatasetId)
        {
            var drillCardDatasets = await _sourceclient.GetCardDatasetAsync(drillCardId, _token);
            if (drillCardDatasets != null)
            {
                var dataset =  drillCardDatasets.Datasources.FirstOrDefault();
                if (null == dataset)
                {
                    _logger($"ERROR - Could not find any dataset associated to drill card: {drillCardId}");
                    return null;
                }

                string overriddenDestinationDatasetId = null;

                if (dataset.Id == sourceDatasetId)
                {
                    overriddenDestinationDatasetId = destinationDatasetId;
                }
                else
                {
                    var destDataset = (await GetAllDestDatasources()).FirstOrDefault(x => (!String.IsNullOrEmpty(x.Name) && x.Name.Equals(dataset.Name, StringComparison.CurrentCultureIgnoreCase)));

                    if (destDataset == null)
                    {
                        _logger($"ERROR - Dataset \"{dataset.Name}\" could not be found at the destination for drill card: {drillCardId}");
                        return null;
                    }
                    overriddenDestinationDatasetId = destDataset.Id;
                }

                try
                {
                    return await SyncCard(drillCardId, destCardId.ToString(), dataset.Id, overriddenDestinationDatasetId);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns calculation_ followed by a new GUID, so each call yields a distinct formula id.
        /// </summary>
        private static string GetRandomFormulaId()
        {
            return $"calculation_{Guid.NewGuid()}";
        }
    }
}
