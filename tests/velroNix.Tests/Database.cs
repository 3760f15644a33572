using cz.ctgroup.db;
using velroNix;

// Puts the rows that a test class needs into the schema's tables, through the services' own data layer.
static class Database
{
    /// <summary>
    /// Statements run one by one in the given order, each with an empty parameter list.
    /// </summary>
    public static void Execute(params string[] statements)
    {
        DBLib db = new BaseService().DB;
        foreach (string sql in statements)
        {
            db.ExecuteNonQuery(sql, new ParameterCollection(db));
        }
    }
}
