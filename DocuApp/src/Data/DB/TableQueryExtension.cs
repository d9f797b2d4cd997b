/*
 * Lets code insert, delete, update and upsert through a table query by forwarding each item to the
 * query's underlying SQLite connection and returning its affected-row count.
 */
using SQLite;

namespace DocuApp.Data.DB {
  public static class TableQueryExtension {
    public static int Insert<T>(this TableQuery<T> query, T item) {
      return query.Connection.Insert(item);
    }

    public static int Delete<T>(this TableQuery<T> query, T item) {
      return query.Connection.Delete(item);
    }

    public static int Update<T>(this TableQuery<T> query, T item) {
      return query.Connection.Update(item);
    }

    public static int Upsert<T>(this TableQuery<T> query, T item) {
      return query.Connection.InsertOrReplace(item);
    }
  }
}
