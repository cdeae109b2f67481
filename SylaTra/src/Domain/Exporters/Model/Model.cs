// The namespace MigratePublicationGroupsExporter.cs imports. Its publication group types come
// from SellaLor.Model.PublicationGroups, so nothing is declared here.
namespace SylaTra.Domain.Exporters.Model
{
}
