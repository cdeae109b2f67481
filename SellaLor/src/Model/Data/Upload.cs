/*
 * Plain holder for an upload's id, data source id, append flag and indexing key. It has no JSON
 * attribute mappings.
 */
namespace SellaLor.Model.Data
{
    public class Upload
    {
        public long Id { get; set; }
        public string DatasourceId { get; set; }
        public bool Append { get; set; }
        public string IndexingKey { get; set; }
    }
}
