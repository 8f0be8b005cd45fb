/*
 * Builds and runs parameterised commands on any ADO.NET connection. Arguments come as alternating
 * name and value pairs, a name already on the command gets its value replaced rather than added
 * twice, and each Execute helper creates, fills and disposes its own command.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

public static class DbCommandExtensions
{
	static public void AddParameters(this IDbCommand obj, params object[] args)
	{
		// Example: ("@id", 5, "@name", "x") gives two parameters; an odd count throws before any
		// parameter is added.
		if (args.Length % 2 != 0)
			throw new ArgumentException("ParameterName:パラメーター名を指定してください。", nameof(args));

		for (int i = 0; i < args.Length; i += 2)
			obj.AddParameter(args[i].ToString(), args[i + 1]);
	}
	static public void AddParameter(this IDbCommand obj, string paramName, object value)
	{
		if (obj.Parameters.Contains(paramName))
		{
			(obj.Parameters[paramName] as IDbDataParameter).Value = value;
			return;
		}

		var param = obj.CreateParameter();

		param.ParameterName = paramName;
		param.Value = value;

		obj.Parameters.Add(param);
	}
}

static public class DbConnectionExtensions
{
	static public int ExecuteNonQuery(this IDbConnection obj, string query, params object[] args)//IDbConnection拡張メソッド　クエリレスポンスのint
	{
		using (var cmd = obj.CreateCommand())
		{
			cmd.CommandText = query;
			cmd.AddParameters(args);
			return cmd.ExecuteNonQuery();
		}
	}
	static public object ExecuteScalar(this IDbConnection obj, string query, params object[] args)//IDbConnection拡張メソッド　クエリレスポンスのobject
	{
		using (var cmd = obj.CreateCommand())
		{
			cmd.CommandText = query;
			cmd.AddParameters(args);
			return cmd.ExecuteScalar();
		}
	}
	static public IDataReader ExecuteReader(this IDbConnection obj, string query, params object[] args)//IDbConnection拡張メソッド　クエリレスポンスのイデータリーダー
	{
		using (var cmd = obj.CreateCommand())
		{
			cmd.CommandText = query;
			cmd.AddParameters(args);
			// Only the command is disposed on return; the caller owns the returned reader and must
			// dispose it.
			return cmd.ExecuteReader();
		}
	}
}
