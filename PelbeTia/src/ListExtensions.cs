/*
 * Builds a DataTable from a list by reflection, with one column per public property of T and one
 * row per element, with cell values in property order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace PelbeTia
{
   public static class ListExtensions
   {
      
      public static DataTable CopyToDataTable<T>(this List<T> list)
      {
         DataTable dt = new DataTable();

         var fields = typeof(T).GetProperties();

         foreach (var field in fields)
         {
            // DataColumn rejects Nullable<T> types, so an int? property becomes an int column.
            dt.Columns.Add(field.Name, Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType);
         }

         foreach (var row in list)
         {
            var values = new object[fields.Length];

            for (int i = 0; i < fields.Length; i++)
            {
               // DataRow stores missing values as DBNull.Value, not null.
               values[i] = fields[i].GetValue(row) ?? DBNull.Value;
            }

            dt.Rows.Add(values);
         }

         return dt;
      }
   }
}
