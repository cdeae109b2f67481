/*
 * stringlit serializes through EnumMember as "string", because string is a C# keyword.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace SellaLor.Model.Resource.cardkpi
{
   public enum ColumnDefType
   {
       date,
       datetime,
       numeric,
       [EnumMember(Value = "string")]
       stringlit
   }
}
