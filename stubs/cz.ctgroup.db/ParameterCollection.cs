// Stand-in for ParameterCollection of the maker's data layer cz.ctgroup.db, which cannot be had here:
// the named values that DBLib binds to the @NAME parameters of its SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using MySqlConnector;

namespace cz.ctgroup.db
{
    public class ParameterCollection
    {
        internal readonly List<MySqlParameter> Parameters = new List<MySqlParameter>();

        public ParameterCollection(DBLib db)
        {
        }

        public void Add(string name, object value)
        {
            Parameters.Add(new MySqlParameter(name, value));
        }

        public void AddString(string name, string value)
        {
            Add(name, value);
        }

        public void AddInt(string name, int value)
        {
            Add(name, value);
        }

        public void AddLong(string name, long value)
        {
            Add(name, value);
        }

        // a date given as text is read as the services write it (dd.MM.yyyy)
        public void AddDatetime(string name, object value)
        {
            Add(name, Convert.ToDateTime(value, CultureInfo.GetCultureInfo("cs-CZ")));
        }
    }
}
