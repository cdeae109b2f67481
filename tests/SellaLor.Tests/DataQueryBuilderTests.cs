/*
 * These tests check the JSON query that DataQueryBuilder produces. They cover how successive where
 * conditions nest into a tree according to each condition's joining type, how a single condition
 * or no condition is stored, and how an aggregate column is shaped. The tests read the result
 * through Json.NET, so they check the serialized property names as well as the structure.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SellaLor.Utils;
using Xunit;

namespace SellaLor.Tests
{
    public class DataQueryBuilderTests
    {
        [Fact]
        public void WhereChainsConditionsByTheirTypeAndStaysTheSameOnEveryRead()
        {
            var builder = new DataQueryBuilder();
            // The OR given here joins this condition to whatever follows it. The two conditions
            // without a type are joined by AND, as the tree assertions show.
            builder.AddWhereIn("Region", new List<string> { "East", "West" }, DataQueryBuilder.WhereExpresstionType.OR);
            builder.AddWhereGreaterThanOrEquals("Sales", "10");
            builder.AddWhereLessThanOrEquals("Sales", "99");

            var first = JsonConvert.SerializeObject(builder.QueryRequest.Where);
            var second = JsonConvert.SerializeObject(builder.QueryRequest.Where);
            // Two reads must serialize the same way, so reading Where must not nest the conditions
            // again or add them a second time.
            Assert.Equal(first, second);

            // a(OR), b(AND), c  =>  OR{ a, AND{ b, c } }
            var where = JObject.Parse(first);
            Assert.Equal("OR", (string)where["exprType"]);
            Assert.Equal("IN", (string)where["leftExpr"]["exprType"]);
            Assert.Equal(new[] { "East", "West" }, where["leftExpr"]["selectSet"].Select(v => (string)v["value"]));
            Assert.Equal("AND", (string)where["rightExpr"]["exprType"]);
            Assert.Equal("GREATER_THAN_OR_EQUAL_TO", (string)where["rightExpr"]["leftExpr"]["exprType"]);
            Assert.Equal("LESS_THAN_OR_EQUAL_TO", (string)where["rightExpr"]["rightExpr"]["exprType"]);
            // The compared value "99" sits on the right side of the last condition, two AND levels
            // down.
            Assert.Equal("99", (string)where["rightExpr"]["rightExpr"]["rightExpr"]["value"]);
        }

        [Fact]
        public void SingleConditionIsTheWholeWhereAndNoConditionClearsIt()
        {
            var builder = new DataQueryBuilder();
            // A builder with no conditions leaves Where null rather than an empty expression.
            Assert.Null(builder.QueryRequest.Where);

            var condition = builder.AddWhereGreaterThanOrEquals("Sales", "10");
            // A single condition becomes Where itself, the same object, with no AND or OR node
            // around it.
            Assert.Same(condition, builder.QueryRequest.Where);
        }

        [Fact]
        public void AggregateColumnIsAFunctionOverTheColumn()
        {
            var builder = new DataQueryBuilder();
            // The last argument is serialized as "distinct".
            builder.AddColumn(DataQueryBuilder.AggregateType.SUM, "Sales", true);

            var column = JObject.FromObject(builder.QueryRequest.Columns[0]);
            Assert.Equal("FUNCTION", (string)column["exprType"]);
            Assert.Equal("SUM", (string)column["name"]);
            Assert.True((bool)column["distinct"]);
            // The column the function works on is held as a COLUMN expression inside the
            // function's arguments.
            Assert.Equal("COLUMN", (string)column["arguments"][0]["exprType"]);
            Assert.Equal("Sales", (string)column["arguments"][0]["column"]);
        }
    }
}
