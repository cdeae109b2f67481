/*
 * Exports one CSV row per beast mode calculation found on each card's data set, marking
 * calculations whose formulas match another's. FetchData walks the cached card list and advances
 * the progress bar per card. AddCard fetches the card's data set and writes its rows.
 * GetDuplicateCalculations finds duplicates within each data set by comparing normalized formulas.
 * A failure on one card becomes an error row through PostError, and the loop moves on to the next
 * card.
 */
using SylaTra.Utilities;
using SellaLor.Model.Data;
using SellaLor.Model.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    public sealed class BeastModesExporter : BaseExporter
    {
        public BeastModesExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Beast Modes";
            // Twelve columns, so every row written below must add exactly twelve fields in this
            // order.
            this.Header = new List<string>(12);
            this.Header.Add("Card Id");
            this.Header.Add("Card Title");
            this.Header.Add("DataSet Id");
            this.Header.Add("DataSet Name");
            this.Header.Add("Beast Mode Name");
            this.Header.Add("Beast Mode Data Type");
            this.Header.Add("Beast Mode Formula");
            this.Header.Add("Is Duplicate");
            this.Header.Add("Duplicate of");
            this.Header.Add("Beast Mode Status");
            this.Header.Add("Beast Mode Saved to DataSet");
            this.Header.Add("Beast Mode Applied to Summary Number");
            this.ProgressBarMessage = string.Format("Getting Beast Modes from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<CardSummary> cards = await this.Cache.GetCards();
            // The bar's maximum is the card count, and each card advances it by one.
            this.Exporter.UpdateProgressBarMax(cards.Count);
            this.BeginAddData();
            foreach (CardSummary card in cards)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.Exporter.UpdateProgressBar(string.Format("Getting Beast Modes '{0}' from '{1}'...", card.CardTitle, this.Instance));
                await AddCard(card);
            }
            this.EndAddData();
        }

        private async Task AddCard(CardSummary card)
        {
            try
            {
                var dataSet = await this.Cache.GetDataSetByKpi(card.CardId);
                // A card with no data set, no formulas or an empty calculation list produces no
                // rows at all.
                if (dataSet != null && dataSet.Formulas != null && dataSet.Formulas.Calculations != null && dataSet.Formulas.Calculations.Count > 0)
                {
                    // Computed once per card and shared by all its calculation rows.
                    var duplicates = this.GetDuplicateCalculations(dataSet.Formulas.Calculations);
                    foreach (var calculation in dataSet.Formulas.Calculations)
                    {
                        if (calculation != null)
                        {
                            this.AddField(card.CardId);
                            this.AddField(card.CardTitle, true);
                            this.AddField(dataSet.DataSetId);
                            this.AddField(dataSet.DataSetName, true);
                            this.AddField(calculation.Name, true);
                            this.AddField(calculation.DataType, true);
                            this.AddField(calculation.Formula, true);

                            // The lookup is by name, so when two calculations share a name both
                            // rows carry the duplicate flag.
                            if (duplicates.ContainsKey(calculation.Name))
                            {
                                // The flag and the joined names fill two columns; the else branch
                                // fills the same two with false and a blank.
                                this.AddField(true);
                                this.AddField(string.Join(", ", duplicates[calculation.Name]), true);
                            }
                            else
                            {
                                this.AddField(false);
                                this.EmptyField();
                            }

                            this.AddField(calculation.Status, true);
                            this.AddField(calculation.PersistedOnDataSource);
                            this.AddField(calculation.ContainsAggregation);

                            this.WriteRow();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as one from a calculation with a null name, becomes an error
                // row for this card, and FetchData continues with the next card.
                this.PostError(e, card);
            }
        }

        private void PostError(Exception e, CardSummary card)
        {
            if (card != null)
            {
                // Fields the failed card had already added are dropped first.
                this.ClearRow();
                var data = string.Format("Error getting beastmodes for card '{0}:{1}'", card.CardTitle, card.CardId);
                this.AddField(data, true);
                // Header.Count - 1 blanks after the message keep the error row at twelve columns.
                for (int i = 0; i < this.Header.Count - 1; i++)
                {
                    this.EmptyField();
                }
                this.WriteRow();
            }
        }

        // normalize and compare beast mode formulas
        private Dictionary<string, HashSet<string>> GetDuplicateCalculations(List<Calculation> calculations)
        {
            // Maps each name to the names of all other calculations with the same normalized
            // formula. The map is symmetric, and names without a match are absent.
            var duplicatesMap = new Dictionary<string, HashSet<string>>();
            var normalizedCalculations = new Dictionary<string, string>(calculations.Count);
            foreach (var calculation in calculations)
            {
                // Calculations with an empty formula are skipped, so they are never reported as
                // duplicates.
                if (calculation != null && !string.IsNullOrEmpty(calculation.Formula))
                {
                    // Whitespace and parentheses are dropped and letters lowered, so "SUM(a) + 1"
                    // and "sum a+1" both become "suma+1".
                    var sb = new StringBuilder(calculation.Formula.Length);
                    var formula = calculation.Formula;
                    for (int i = 0; i < formula.Length; i++)
                    {
                        var c = formula[i];
                        // spaces, opening parenthesis, and closing parenthesis are not important to the calculation, so remove them for comparison
                        if (!char.IsWhiteSpace(c) && c != '(' && c != ')')
                        {
                            sb.Append(char.ToLower(c));
                        }
                    }

                    // Only the first calculation with a given name is kept; later ones with that
                    // name are not compared.
                    if (!normalizedCalculations.ContainsKey(calculation.Name))
                    {
                        normalizedCalculations.Add(calculation.Name, sb.ToString());
                    }
                }
            }

            // Each pair is compared once, since j starts after i, and recorded both ways. With
            // three equal formulas A, B and C, A maps to {B, C}, B to {A, C} and C to {A, B}.
            for (int i = 0; i < normalizedCalculations.Count; i++)
            {
                var name1 = normalizedCalculations.Keys.ElementAt(i);
                var normalizedFormula1 = normalizedCalculations[name1];

                for (int j = i + 1; j < normalizedCalculations.Count; j++)
                {
                    var name2 = normalizedCalculations.Keys.ElementAt(j);
                    var normalizedFormula2 = normalizedCalculations[name2];

                    if (normalizedFormula1 == normalizedFormula2)
                    {
                        if (!duplicatesMap.ContainsKey(name1))
                        {
                            duplicatesMap.Add(name1, new HashSet<string>());
                        }
                        duplicatesMap[name1].Add(name2);

                        if (!duplicatesMap.ContainsKey(name2))
                        {
                            duplicatesMap.Add(name2, new HashSet<string>());
                        }
                        duplicatesMap[name2].Add(name1);
                    }
                }
            }

            return duplicatesMap;
        }
    }
}
