using System;
using System.Collections.Generic;
using SellaLor.Model.Data;

namespace SellaLor.Utils
{
    public class DataQueryBuilder
    {
        /// <summary>
        /// Every Add method writes into this request. QueryRequest hands back this same instance
        /// rather than a copy.
        /// </summary>
        private readonly DataQueryRequest dataQueryRequest;
        /* Handling the compelxity of query expressions */
        List<ExpressionContainer> whereExpressions;
        /* End of complex query expression handling */
        public enum AggregateType
        {
            SUM,
            MIN,
            MAX,
            AVG,
            COUNT,
        }

        public enum Interval
        {
            HOUR,
            DAY,
            WEEK,
            MONTH,
            QUARTER,
            YEAR,
        }

        public enum OrderDirection
        {
            DESCENDING,
            ASCENDING
        }

        public enum WhereExpresstionType
        {
            AND,
            OR
        }

        public enum FuncNames
        {
            SUM, CONCAT, MIN, MAX, AVG, MUL
        }

        /// <summary>
        /// Pairs a where condition with the AND/OR type used to join it to the condition after it
        /// when the chain is built.
        /// </summary>
        private class ExpressionContainer
        {
            public DataQueryRequest.Expression Expression { get; set; }
            public WhereExpresstionType Type { get; set; }
        }

        /// <summary>
        /// Constructs a brand new request
        /// </summary>
        public DataQueryBuilder()
        {
            dataQueryRequest = new DataQueryRequest();
            whereExpressions = new List<ExpressionContainer>();
        }

        /// <summary>
        /// Constructs a builder off of a deserialized request
        /// </summary>
        /// <param name="dataQueryRequest"></param>
        public DataQueryBuilder(DataQueryRequest dataQueryRequest)
        {
            // The passed request is used and changed in place. Its columns, filters and having
            // clause stay, but its Where is rebuilt only from conditions added through this
            // builder.
            this.dataQueryRequest = dataQueryRequest;
            whereExpressions = new List<ExpressionContainer>();
        }

        // a getter that finalizes the where clause of the query with any
        // expressions that have been added, then returns the completed
        // object
        public DataQueryRequest QueryRequest
        {
            get
            {
                //build the where object from expressions
                dataQueryRequest.Where = BuildExpressionFromCollection(whereExpressions);
                return dataQueryRequest;
            }
        }

        private DataQueryRequest.Expression BuildExpressionFromCollection(List<ExpressionContainer> expressionCollection)
        {
            // With no where conditions the request's Where is set to null, which also clears any
            // Where that came in through the deserializing constructor.
            if (expressionCollection == null || expressionCollection.Count == 0)
                return null;

            // With exactly one condition, that expression becomes the Where clause as it is, and
            // its AND/OR type is never read.
            if(expressionCollection.Count==1)
            {
                return expressionCollection[0].Expression;
            }
            // The placeholder becomes the root of the chain. Its AND type is replaced inside the
            // loop as soon as there are two or more conditions.
            var dummy = new ExpressionContainer { Expression = new DataQueryRequest.Expression(), Type = WhereExpresstionType.AND};
            // After this insert the list holds the placeholder at index 0 and the caller's
            // conditions from index 1. The loop indices below rely on that shift by one.
            // The placeholder goes into a copy, so the builder's own list stays as added.
            expressionCollection = new List<ExpressionContainer>(expressionCollection);
            expressionCollection.Insert(0, dummy);
            //now have 0, 1, ... , count of query objects (dummy at 0)
            var currentExpression = expressionCollection[0].Expression;
            currentExpression.ExpressionType = expressionCollection[0].Type.ToString();
            // This builds a right-nested chain in which each node's operator comes from the type
            // of the condition on its left. For conditions a(OR), b(AND), c: root = OR{ a, AND{ b,
            // c } }. The type given with the last condition is never used.
            for(var i=1; i<expressionCollection.Count;i++)
            {
                currentExpression.ExpressionType = expressionCollection[i].Type.ToString();
                currentExpression.LeftExpression = expressionCollection[i].Expression;
                // The second-to-last condition's node takes the last condition directly as its
                // right side, so no empty node is left dangling at the end of the chain.
                if (i == expressionCollection.Count-2)
                {
                    currentExpression.RightExpression = expressionCollection[i + 1].Expression;
                    break;
                }
                // Each node except the final one gets a fresh empty node on its right, and the
                // next condition is filled into it.
                currentExpression.RightExpression = new DataQueryRequest.Expression();
                currentExpression = currentExpression.RightExpression;
            }
            //the top type is a dummy
            return expressionCollection[0].Expression;
        }

        /// <summary>
        /// Adds a column expression to be selected in the final result.
        /// </summary>
        /// <param name="columnName">The name of the column</param>
        /// <returns>The resulting columns Expression object.</returns>
        public DataQueryRequest.Expression AddColumn(string columnName)
        {
            // The request's own AddColumn creates and stores the plain column expression, which is
            // then returned so the caller can adjust it further.
            return dataQueryRequest.AddColumn(columnName);
        }

        /// <summary>
        /// Adds an aggregated column expression to be selected in the final result.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="distinct">Apply a distinct operation before aggregating?</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddColumn(AggregateType aggregate, string columnName, bool distinct = false)
        {
            // The aggregate's enum name is sent as the function name, for example SUM or COUNT.
            // The column is wrapped as the function's single argument.
            var expression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = distinct,
                Arguments = new List<DataQueryRequest.Expression>
                {
                    new DataQueryRequest.Expression
                    {
                        Column = columnName,
                        ExpressionType = "COLUMN"
                    }
                }

            };
            dataQueryRequest.Columns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Adds a Date_Grain column expression to be selected in the final result
        /// </summary>
        /// <param name="dateTimeElement">The interval to return.</param>
        /// <param name="interval">The number of <paramref name="dateTimeElement"></paramref>s to return.</param>
        /// <returns>The resulting columns Expression object.</returns>
        public DataQueryRequest.Expression AddColumn(Interval dateTimeElement, int interval = 1)
        {
            // interval counts units of dateTimeElement. For example, WEEK with interval 2 groups
            // rows into two-week buckets.
            var expression = new DataQueryRequest.Expression
            {
                ExpressionType = "DATE_GRAIN_COLUMN",
                DateTimeElement = dateTimeElement.ToString(),
                Interval = interval
            };
            dataQueryRequest.Columns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Adds a Group By expression to be group by a the final result.
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        /// <returns>The resulting Expression object.</returns>
        public DataQueryRequest.Expression AddGroupBy(string columnName)
        {
            return dataQueryRequest.AddGroupBy(columnName);
        }

        /// <summary>
        /// Adds a Group By expression to be group by a the final result.
        /// </summary>
        /// <param name="dateTimeElement">The interval to group.</param>
        /// <param name="interval">The number of <paramref name="dateTimeElement"></paramref>s to group.</param>
        /// <returns>The resulting Expression object.</returns>
        public DataQueryRequest.Expression AddGroupBy(Interval dateTimeElement, int interval = 1)
        {
            return dataQueryRequest.AddGroupBy(dateTimeElement, interval);
        }

        /// <summary>
        /// Adds the necesarry rules, select items, filters and groupings that describes a query that is
        /// based on days, months, years. This type of query is useful if you want to describe a date object
        /// that may not yet be in a Melletra dataset.
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to base the date grain off of.</param>
        /// <param name="dateTimeElement">The interval to select/group off of.</param>
        /// <param name="interval">The number of <paramref name="dateTimeElement"></paramref>s to select.</param>
        public void AddCompleteDateGrainGroupBy(string columnName, Interval dateTimeElement, int interval = 1)
        {
            // This adds the date grain in four places that are kept in step: as a column, a select
            // item, the date grain source column, and a group by. All of them use the same element
            // and interval.
            AddColumn(dateTimeElement, interval);
            AddSelectItem(dateTimeElement, interval);
            AddDateGrain(columnName);
            AddGroupBy(dateTimeElement, interval);
        }

        /// <summary>
        /// Adds a date grain properties to the query request.
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to base the date grain off of.</param>
        /// <returns>The resulting columns object.</returns>
        public DataQueryRequest.DateGrainItem AddDateGrain(string columnName)
        {
            return dataQueryRequest.AddDateGrain(columnName);
        }

        /// <summary>
        /// Adds a select item to the Queery
        /// </summary>
        /// <param name="dateTimeElement">The interval to select.</param>
        /// <param name="interval">The number of <paramref name="dateTimeElement"></paramref>s to select.</param>
        /// <returns>The resulting columns object.</returns>
        public DataQueryRequest.SelectItem AddSelectItem(Interval dateTimeElement, int interval = 1)
        {
            return dataQueryRequest.AddSelectItem(dateTimeElement, interval);
        }

        /// <summary>
        /// Adds an aggregate select item to the Queery
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="distinct">Apply a distinct operation before aggregating?</param>
        /// <returns>The resulting columns object.</returns>
        /// <returns></returns>
        public DataQueryRequest.SelectItem AddSelectItem(string columnName, AggregateType aggregate,
            bool distinct = false)
        {
            return dataQueryRequest.AddSelectItem(columnName, aggregate.ToString(), distinct);
        }

        /// <summary>
        /// Adds a select item to the Queery
        /// </summary>
        /// <param name="columnName">The name of the column to select.</param>
        /// <returns>The resulting columms object.</returns>
        public DataQueryRequest.SelectItem AddSelectItem(string columnName)
        {
            return dataQueryRequest.AddSelectItem(columnName);
        }

        /// <summary>
        /// Orders the final result by an Expression with a moving direction.
        /// </summary>
        /// <param name="orderDirection"></param>
        /// <param name="columnName"></param>
        /// <returns>The resulting Expression object.</returns>
        public DataQueryRequest.Expression AddOrderBy(OrderDirection orderDirection, string columnName)
        {
            // OrderByColumns may be null on a deserialized request, so the list is created on
            // first use.
            dataQueryRequest.OrderByColumns = dataQueryRequest.OrderByColumns ?? new List<DataQueryRequest.Expression>();
            // The direction sits on the outer expression and the column being sorted sits in
            // NestedExpression.
            var expression = new DataQueryRequest.Expression
            {
                Order = orderDirection.ToString(),
                NestedExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "COLUMN",
                    Column = columnName
                }
            };

            dataQueryRequest.OrderByColumns.Add(expression);
            return expression;
        }
        
        /// <summary>
        /// Orders the final result by an Expression with a moving direction.
        /// </summary>
        /// <param name="orderDirection"></param>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="distinct">Apply a distinct operation before aggregating?</param>
        /// <returns>The resulting Expression object.</returns>
        public DataQueryRequest.Expression AddOrderBy(OrderDirection orderDirection, AggregateType aggregate,
            string columnName, bool distinct = false)
        {
            // OrderByColumns is created here on first use for the same reason.
            dataQueryRequest.OrderByColumns = dataQueryRequest.OrderByColumns ?? new List<DataQueryRequest.Expression>();
            var expression = new DataQueryRequest.Expression
            {
                Order = orderDirection.ToString(),
                NestedExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "FUNCTION",
                    ExpressionName = aggregate.ToString(),
                    Distinct = distinct,
                    Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
                }
            };
            dataQueryRequest.OrderByColumns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Orders the final result by an Expression with a moving direction.
        /// </summary>
        /// <param name="orderDirection"></param>
        /// <param name="dateTimeElement">The interval to group in ascending/descending order.</param>
        /// <returns>The resulting Expression object.</returns>
        public DataQueryRequest.Expression AddOrderBy(OrderDirection orderDirection, Interval dateTimeElement)
        {
            // OrderByColumns is created here on first use for the same reason.
            dataQueryRequest.OrderByColumns = dataQueryRequest.OrderByColumns ?? new List<DataQueryRequest.Expression>();
            // Unlike AddColumn for a date grain, no Interval is set on this ordering expression,
            // so it is left at its default.
            var expression = new DataQueryRequest.Expression()
            {
                Order = orderDirection.ToString(),
                NestedExpression = new DataQueryRequest.Expression()
                {
                    ExpressionType = "DATE_GRAIN_COLUMN",
                    DateTimeElement = dateTimeElement.ToString()
                }
            };
            dataQueryRequest.OrderByColumns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Filters the dates returned in the quete
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to filter on.</param>
        /// <param name="interval">The interval to filter.</param>
        /// <param name="offset">Offset interval filter from current date.</param>
        /// <returns></returns>
        public DataQueryRequest.DateFilterClause AddIntervalDateRangeFilter(string columnName, Interval interval, int? offset = null)
        {
            var filter = new DataQueryRequest.DateFilterClause();
            // When offset is null the Offset property is left at its default, so the service
            // receives an INTERVAL_OFFSET range with no explicit offset.
            if (offset.HasValue)
            {
                filter.DateTimeRange = new DataQueryRequest.DateRangeClause
                {
                    DateTimeRangeType = "INTERVAL_OFFSET",
                    Interval = interval.ToString(),
                    Offset = offset.Value
                };
            }
            else
            {
                filter.DateTimeRange = new DataQueryRequest.DateRangeClause
                {
                    DateTimeRangeType = "INTERVAL_OFFSET",
                    Interval = interval.ToString()
                };
            }
            filter.Column = new DataQueryRequest.Expression
            {
                Column = columnName,
                ExpressionType = "COLUMN"
            };
            // Only one date range filter is kept on the request. Calling any of the date range
            // methods again replaces this one.
            dataQueryRequest.DateRangeFilter = filter;
            return filter;
        }

        /// <summary>
        /// Filters the dates returned in the quete
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to filter on.</param>
        /// <param name="beginDate">The date to begin filtering on. In the format of yyyy-MM-dd</param>
        /// <param name="endDate">The date to end the filter on. In the format of yyyy-MM-dd</param>
        /// <returns></returns>
        public DataQueryRequest.DateFilterClause AddFixedDateRangeFilter(string columnName, DateTime beginDate, DateTime endDate)
        {
            var filter = new DataQueryRequest.DateFilterClause();
            filter.DateTimeRange = new DataQueryRequest.DateRangeClause
            {
                DateTimeRangeType = "FIXED_RANGE",
                BeginDate = beginDate.ToString("yyyy-MM-dd"),
                EndDate = endDate.ToString("yyyy-MM-dd")
            };
            filter.Column = new DataQueryRequest.Expression
            {
                Column = columnName,
                ExpressionType = "COLUMN"
            };
            // This replaces any date range filter set earlier.
            dataQueryRequest.DateRangeFilter = filter;
            return filter;
        }

        /// <summary>
        /// Filters the dates from a date time value to a period duration.
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to filter on.</param>
        /// <param name="interval">The interval to start filtering on and then to count to now.</param>
        /// <returns></returns>
        public DataQueryRequest.DateFilterClause AddPeriodToDateRangeFilter(string columnName, Interval interval)
        {
            var filter = new DataQueryRequest.DateFilterClause();
            filter.DateTimeRange = new DataQueryRequest.DateRangeClause
            {
                DateTimeRangeType = "PERIOD_TO_DATE",
                Interval = interval.ToString()
            };
            filter.Column = new DataQueryRequest.Expression
            {
                Column = columnName,
                ExpressionType = "COLUMN"
            };
            // This replaces any date range filter set earlier.
            dataQueryRequest.DateRangeFilter = filter;
            return filter;
        }

        /// <summary>
        /// Filters the dates returned in the quete
        /// </summary>
        /// <param name="columnName">The name of the column you'd like to filter on.</param>
        /// <param name="interval">The interval to filter in days, weeks, years, etc.</param>
        /// <param name="count">The number of <paramref name="interval"></paramref>s to include.</param>
        /// <param name="offset">Offset interval filter from current date.</param>
        /// <returns></returns>
        public DataQueryRequest.DateFilterClause AddRollingPeriodDateRangeFilter(string columnName, Interval interval, int count, int? offset = null)
        {
            var filter = new DataQueryRequest.DateFilterClause();
            // When offset is null the Offset property stays at its default. Count is always sent,
            // and for a count of 3 with DAY the range covers 3 day intervals.
            if (offset.HasValue)
            {
                filter.DateTimeRange = new DataQueryRequest.DateRangeClause
                {
                    DateTimeRangeType = "ROLLING_PERIOD",
                    Interval = interval.ToString(),
                    Count = count,
                    Offset = offset.Value
                };
            }
            else
            {
                filter.DateTimeRange = new DataQueryRequest.DateRangeClause
                {
                    DateTimeRangeType = "ROLLING_PERIOD",
                    Interval = interval.ToString(),
                    Count = count
                };
            }
            filter.Column = new DataQueryRequest.Expression
            {
                Column = columnName,
                ExpressionType = "COLUMN"
            };
            // This replaces any date range filter set earlier.
            dataQueryRequest.DateRangeFilter = filter;
            return filter;
        }

        /// <summary>
        /// Filters values between a range
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="betweenStart">The start of the filter</param>
        /// <param name="betweenEnd">The end of the filter.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        public DataQueryRequest.Expression AddWhereBetween(string columnName, string betweenStart, string betweenEnd, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // Both bounds are sent as string values, so the service decides how they compare
            // against the column's type.
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "BETWEEN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                BetweenStart = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = betweenStart
                },
                BetweenEnd = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = betweenEnd
                }
            };
            // The condition is only collected here. It reaches the request's Where when
            // QueryRequest is read.
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in a set of values.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="inValues">A list of values to match any aginst.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereIn(string columnName, List<string> inValues, WhereExpresstionType type = WhereExpresstionType.AND)
        {

            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "IN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                SelectSet = new List<DataQueryRequest.Expression>()
            };
            // A null inValues list throws here. An empty list produces an IN with an empty value
            // set.
            foreach (var inVal in inValues)
            {
                var expression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = inVal
                };
                equalsExpression.SelectSet.Add(expression);

            }
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters columns that are NOT in a set of values.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="inValues">A list of values to NOT match against against.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereNotIn(string columnName, List<string> inValues, WhereExpresstionType type = WhereExpresstionType.AND)
        {

            // NOT IN uses the same IN expression with Not set to true, rather than a separate
            // expression type.
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "IN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                Not = true,
                SelectSet = new List<DataQueryRequest.Expression>()
            };
            // A null inValues list throws here. An empty list produces a NOT IN with an empty
            // value set.
            foreach (var inVal in inValues)
            {
                var expression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = inVal
                };
                equalsExpression.SelectSet.Add(expression);

            }
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a greater than comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereGreaterThan(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // The comparison value is always sent as a STRING_VALUE, including for numeric
            // columns.
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = greaterThanExpression,
                Type = type
            }
            );
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingGreaterThan(AggregateType aggregate, string columnName, string value)
        {
            // The Having aggregate is never distinct, unlike AddColumn, where the caller can
            // choose.
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            // A query holds only one Having expression. Each AddHaving call replaces the previous
            // one instead of combining with it.
            dataQueryRequest.Having = greaterThanExpression;
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingGreaterThan(string columnName, string value)
        {
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            // This replaces any earlier Having expression, as every Having method does.
            dataQueryRequest.Having = greaterThanExpression;
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a less than comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereLessThan(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = lessThanExpression,
                Type = type
            }
            );

            return lessThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingLessThan(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = lessThanExpression;
            return lessThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingLessThan(string columnName, string value)
        {
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = lessThanExpression;
            return lessThanExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a LIKE comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the LIKE comparison.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereLike(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            var likeExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = likeExpression,
                Type = type
            }
            );

            return likeExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a LIKE comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The value to use in the LIKE comparison.</param>
        public DataQueryRequest.Expression AddHavingLike(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a LIKE comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the LIKE comparison.</param>
        public DataQueryRequest.Expression AddHavingLike(string columnName, string value)
        {
            
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a NOT LIKE comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the NOT LIKE comparison.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereNotLike(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // NOT LIKE is expressed as a LIKE expression with Not set to true.
            var likeExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = likeExpression,
                Type = type
            }
            );

            return likeExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a NOT LIKE comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The value to use in the NOT LIKE comparison.</param>
        public DataQueryRequest.Expression AddHavingNotLike(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a NOT LIKE comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the NOT LIKE comparison.</param>
        public DataQueryRequest.Expression AddHavingNotLike(string columnName, string value)
        {
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LIKE",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a EQUALS comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The value to use in the EQUALS comparison.</param>
        public DataQueryRequest.Expression AddHavingEquals(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a EQUALS comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the EQUALS comparison.</param>
        public DataQueryRequest.Expression AddHavingEquals(string columnName, string value)
        {

            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a EQUALS comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the EQUALS comparison.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereEquals(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            // The condition is collected and joined to the next one using type when QueryRequest
            // is read.
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a NOT EQUALS comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the NOT EQUALS comparison.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereNotEquals(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // NOT EQUALS is expressed as an EQUALS expression with Not set to true.
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in the where clause asserting whether the row value is null
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddIsNull(string columnName, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // Not is set to false explicitly so that this plain IS NULL differs from AddIsNotNull
            // only in that flag.
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "IS_NULL",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                Not = false
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in the where clause asserting whether the row value is NOT null
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddIsNotNull(string columnName, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            // IS NOT NULL is the IS_NULL expression with Not set to true.
            var equalsExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "IS_NULL",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                Not = true
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = equalsExpression,
                Type = type
            }
            );
            return equalsExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a NOT EQUALS comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The value to use in the NOT EQUALS comparison.</param>
        public DataQueryRequest.Expression AddHavingNotEquals(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }


        /// <summary>
        /// Filters values in the having clause using a NOT EQUALS comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The value to use in the NOT EQUALS comparison.</param>
        public DataQueryRequest.Expression AddHavingNotEquals(string columnName, string value)
        {

            var havingExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "EQUALS",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                },
                Not = true
            };

            dataQueryRequest.Having = havingExpression;
            return havingExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a greater than equals comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereGreaterThanOrEquals(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN_OR_EQUAL_TO",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = greaterThanExpression,
                Type = type
            }
            );
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than equals comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingGreaterThanOrEquals(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN_OR_EQUAL_TO",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = greaterThanExpression;
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a greater than equals comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingGreaterThanOrEquals(string columnName, string value)
        {
            var greaterThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "GREATER_THAN_OR_EQUAL_TO",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = greaterThanExpression;
            return greaterThanExpression;
        }

        /// <summary>
        /// Filters values in the where clause using a less than equals comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        /// <param name="type">Whether you'd like the filter to be "AND" or "OR" in the case of multiple filter expressions</param>
        /// <returns></returns>
        public DataQueryRequest.Expression AddWhereLessThanOrEquals(string columnName, string value, WhereExpresstionType type = WhereExpresstionType.AND)
        {
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN_OR_EQUAL_TO",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };
            whereExpressions.Add(new ExpressionContainer
            {
                Expression = lessThanExpression,
                Type = type
            }
            );

            return lessThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a less than equals comparison.
        /// </summary>
        /// <param name="aggregate">The type of aggregate to use.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingLessThanOrEquals(AggregateType aggregate, string columnName, string value)
        {
            var leftExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = aggregate.ToString(),
                Distinct = false,
                Arguments = new List<DataQueryRequest.Expression>
                    {
                        new DataQueryRequest.Expression
                        {
                            Column = columnName,
                            ExpressionType = "COLUMN"
                        }
                    }
            };
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN_OR_EQUAL_TO",
                LeftExpression = leftExpression,
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = lessThanExpression;
            return lessThanExpression;
        }

        /// <summary>
        /// Filters values in the having clause using a less than equals comparison.
        /// </summary>
        /// <param name="columnName">The name of the column we are working with.</param>
        /// <param name="value">The comparison value.</param>
        public DataQueryRequest.Expression AddHavingLessThanOrEquals(string columnName, string value)
        {
            var lessThanExpression = new DataQueryRequest.Expression
            {
                ExpressionType = "LESS_THAN_OR_EQUAL_TO",
                LeftExpression = new DataQueryRequest.Expression
                {
                    Column = columnName,
                    ExpressionType = "COLUMN"
                },
                RightExpression = new DataQueryRequest.Expression
                {
                    ExpressionType = "STRING_VALUE",
                    Value = value
                }
            };

            dataQueryRequest.Having = lessThanExpression;
            return lessThanExpression;
        }

        /// <summary>
        /// This adds a RANK column with no partition and no ordering.
        /// </summary>
        public DataQueryRequest.Expression AddRankFunction()
        {
            return AddRankFunction(null, null);
        }

        /// <summary>
        /// This adds a RANK column partitioned by the given column, with no ordering.
        /// </summary>
        public DataQueryRequest.Expression AddRankFunction(string partitionColumn)
        {
            return AddRankFunction(partitionColumn, null);
        }

        /// <summary>
        /// A null partitionColumn leaves Partitions unset, and a null orderElement adds no
        /// ordering. Either one may be omitted independently.
        /// </summary>
        public DataQueryRequest.Expression AddRankFunction(string partitionColumn, string orderElement)
        {
            var rankExpression = new DataQueryRequest.Expression
            {
                ExpressionName = "RANK",
                ExpressionType = "ANALYTIC"
            };

            if (partitionColumn != null) rankExpression.Partitions = new List<DataQueryRequest.Expression>
            {
                new DataQueryRequest.Expression
                {
                    ExpressionType = "COLUMN",
                    Column = partitionColumn
                }
            };

            if (orderElement != null) rankExpression.AddOrderByElement(orderElement);

            // The rank is added as a selected column. Each call adds another column, even when the
            // arguments are the same.
            dataQueryRequest.Columns.Add(rankExpression);
            return rankExpression;
        }

        /// <summary>
        /// The caller supplies the id, which allows a formula to keep the id it already has.
        /// </summary>
        public DataQueryRequest.Formula AddFormula(Guid id, string name, string formula)
        {
            return dataQueryRequest.AddFormula(id, name, formula);
        }

        /// <summary>
        /// A fresh Guid is generated on every call, so adding the same name and formula twice
        /// yields two formulas with different ids.
        /// </summary>
        public DataQueryRequest.Formula AddFormula(string name, string formula)
        {
            return AddFormula(Guid.NewGuid(), name, formula);
        }

        public DataQueryRequest.Expression AddFunction(List<DataQueryRequest.Expression> args, FuncNames name)
        {
            var expression = new DataQueryRequest.Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = name.ToString(),
                Distinct = false
            };
           
            // The argument expressions are added by reference, so later changes to them also
            // appear in this function. A null args list throws in the foreach.
            expression.Arguments = new List<DataQueryRequest.Expression>();
            foreach (var exp in args)
            {
                expression.Arguments.Add(exp);
            }

            // The function becomes a selected column. Arguments built with AddColumn are also
            // selected columns in their own right unless the caller removes them.
            dataQueryRequest.Columns.Add(expression);
            return expression;
        }
    }
}
