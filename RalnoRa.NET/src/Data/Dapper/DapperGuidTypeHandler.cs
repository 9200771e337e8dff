/*
 * Dapper type handler for Guid: it writes a Guid parameter as its string text and reads a column
 * back by casting it to string, with null giving Guid.Empty.
 */
using Dapper;
using System;
using System.Data;

namespace RalnoRa.Data.Dapper
{
    public class DapperGuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override void SetValue(IDbDataParameter parameter, Guid guid)
        {
            parameter.Value = guid.ToString();
        }

        public override Guid Parse(object value)
        {
            if (value != null)
            {
                // The direct (string) cast requires the provider to return the column as text; a
                // value of any other type throws InvalidCastException here.
                return new Guid((string)value);
            }
            else
            {
                return Guid.Empty;
            }
        }
    }
}
