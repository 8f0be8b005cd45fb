/*
 * Checks diagnostic trace calls in DEBUG builds. TraceCall looks up an entry by number, and
 * GetInfo builds that table lazily by scanning loaded assemblies for ArityAttribute classes. It
 * turns each public int field into an EntryDescriptor, keyed by the field's value. The call's
 * arguments are then checked for count, declared type, supported shape and JSON serialisability.
 * Any failure is written to Trace instead of being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;

public class TypeScanner
{
	/// <summary>
	/// Maps a field value to its descriptor, and each id may appear only once across all scanned
	/// classes.
	/// </summary>
	private static Dictionary<int, EntryDescriptor> Infos { get; set; } = new Dictionary<int, EntryDescriptor>();

	/// <summary>
	/// Records assemblies already scanned, so that later misses scan only newly loaded ones.
	/// </summary>
	private static HashSet<Assembly> Assemblies { get; set; } = new HashSet<Assembly>();

	private static readonly object _object = new object();

	/// <summary>
	/// Calls to this method are removed by the compiler unless DEBUG is defined.
	/// </summary>
	[Conditional("DEBUG")]
	public static void TraceCall(int errorNo, params object[] args)
	{
		try
		{
			EntryDescriptor info = GetInfo(errorNo);
			var count = args != null ? args.Length : 0;
			// One argument is required per declared name. For example, Arguments {"id",
			// typeof(int), "name"} has two strings, so exactly two args must be passed.
			if (count != info.ArgumentStrings.Count())
			{
				throw new InvalidOperationException("Diagnostic Parameters value mismatch. " + info.TypeName + " Argument:" + info.MemberName);
			}

			if (0 < count)
			{
				CheckParameterType(info, args);

				CheckParameterValues(info, args);

				CheckParameterEncode(args);
			}
		}
		catch (Exception e)
		{
			// Every failure, including an unknown number, ends here, so a bad call only produces
			// trace output.
			Trace.WriteLine(("----Diagnostic Exception---- " + e.ToString()));
		}
		
	}

	private static EntryDescriptor GetInfo(int errorNo)
	{
		if (!Infos.TryGetValue(errorNo, out var info))
		{
			lock (_object)
			{
				foreach (var assemply in from assembly in AppDomain.CurrentDomain.GetAssemblies()
										 where !Assemblies.Contains(assembly)
										 select assembly)
				{
					// A throwing assembly is still added to Assemblies below, so it is never
					// rescanned. Any entries it added before the throw stay in Infos.
					try
					{
						foreach (var type in from type in assemply.GetTypes()
											   where type.GetCustomAttribute<ArityAttribute>() != null
											   select type)
						{
							var classAttrib = type.GetCustomAttribute<ArityAttribute>();

							foreach (var field in from field in type.GetFields()
												  where field.FieldType == typeof(int)
												  where field.IsPublic
												  select field)
							{
								var tmp = CreateInfo(classAttrib, field);
								if (Infos.TryGetValue(tmp.Id, out var tmpInfo))
								{
									throw new InvalidOperationException("Diagnostic Parameter Value Duplicated. Member: " + tmp.TypeName + " Class: " + tmp.MemberName + " Member: " + tmpInfo.TypeName + " Class: " + tmpInfo.MemberName);
								}

								Infos[tmp.Id] = tmp;
							}
						}
					}
					catch (Exception)
					{
						Trace.WriteLine(("----GetInfo Exception---- " + assemply.FullName + " ----Skipping----"));
					}

					Assemblies.Add(assemply);
				}
			}

			// The number is missing even after the scan of every new assembly.
			if (!Infos.TryGetValue(errorNo, out info))
			{
				throw new InvalidOperationException("Diagnostic Information Not Found. No: " + errorNo);
			}
		}

		return info;
	}

	private static EntryDescriptor CreateInfo(ArityAttribute classAttrib, FieldInfo field)
	{
		var no = (int)field.GetValue(null);

		// The bounds are inclusive. With ArityAttribute(100, 199), a field valued 200 throws.
		if (no < classAttrib.MinCount || classAttrib.MaxCount < no)
		{
			throw new InvalidOperationException("Diagnostic Parameter Value Out Of Range. Class: " + field.DeclaringType.Name + " Member: " + field.Name);
		}

		var info = new EntryDescriptor()
		{
			Id = no,
			MemberName = field.Name,
			TypeName = field.DeclaringType.Name,
		};

		// Without DebugTraceAttribute, Arguments stays null, so ArgumentStrings is empty and only
		// calls with no arguments pass the count check.
		var traceAttrib = field.GetCustomAttribute<DebugTraceAttribute>();
		if (traceAttrib != null)
		{
			info.Summary = traceAttrib.TraceName;
			info.Arguments = traceAttrib.TraceArgs;
		}

		return info;
	}

	private static void CheckParameterType(EntryDescriptor info, object[] args)
	{
		// Yields one entry per argument name, either the Type that follows it or null. This runs
		// only when count > 0, which means Arguments is non-null.
		var types = info.EnumerateArgumentTypes().ToArray();

		for (var p = 0; p < args.Length; p++)
		{
			if (args[p] != null)
			{
				var argType = args[p].GetType();

				var paramType = types[p];

				// An argument with no declared type must be a simple type.
				if (paramType == null)
				{
					if (!TypeExtensions.IsSimpleType(argType))
					{
						throw new InvalidOperationException("Diagnostic Arguments" + (p + 1) + " Mismatch: " + info.TypeName + "." + info.MemberName + " TypeNull Object : ");
					}
				}
				else
				{
					// A declared type requires a non-simple argument assignable to it, and
					// ProductIdRangeB skips this check entirely.
					if (paramType != typeof(ProductIdRangeB) && (TypeExtensions.IsSimpleType(argType) || !paramType.IsAssignableFrom(argType)))
					{
						throw new InvalidOperationException("Diagnostic Arguments" + (p + 1) + " Mismatch: " + info.TypeName + "." + info.MemberName + " Specified=" + types[p].FullName);
					}
				}
			}
		}
	}

	private static bool IsProperty(Type type)
	{
		return type.GetProperties().Any(a => a.GetCustomAttribute<JsonPropertyAttribute>() != null);
	}

	private static void CheckParameterEncode(object[] args)
	{
		// The result is discarded, so only a serialisation exception matters here.
		JsonConvert.SerializeObject(args);
	}

	private static void CheckParameterValues(EntryDescriptor info, object[] args)
	{
		for (var p = 0; p < args.Length; p++)
		{
			if (args[p] != null)
			{
				var argType = args[p].GetType();

				// A non-simple argument is accepted if it is a type with JsonProperty members, or
				// an array whose non-null elements are simple or have such members.
				if (!TypeExtensions.IsSimpleType(argType))
				{
					if (argType.IsArray)
					{
						var array = (Array)args[p];
						for (var i = 0; i < array.Length; i++)
						{
							if (array.GetValue(i) != null)
							{
								var arrayType = array.GetValue(i).GetType();
								if (TypeExtensions.IsSimpleType(arrayType) || IsProperty(arrayType))
								{
									continue;
								}

								throw new InvalidOperationException("Diagnostic Arguments" + (i + 1) + " Array Element Mismatch" + (p + 1) + ": " + info.TypeName + "." + info.MemberName + " is Not Supported");
							}
						}
					}
					else
					{
						if (!IsProperty(argType))
						{
							throw new InvalidOperationException("Diagnostic Arguments" + (p + 1) + " Mismatch: " + info.TypeName + "." + info.MemberName + " is Not Supported");
						}
					}
				}
			}
		}
	}
}

public class EntryDescriptor
{
	public int Id { get; set; }

	public string MemberName { get; set; }

	public string TypeName { get; set; }

	public string Summary { get; set; }

	/// <summary>
	/// Holds names as strings, each optionally followed by its Type.
	/// </summary>
	public object[] Arguments { get; set; }

	public IEnumerable<string> ArgumentStrings => Arguments?.Where(a => a.GetType() == typeof(string)).Cast<string>() ?? Enumerable.Empty<string>();

	/// <summary>
	/// For example, {"a", typeof(int), "b"} yields typeof(int) and then null. A non-string where a
	/// name is expected, or a non-Type after a name, throws.
	/// </summary>
	public IEnumerable<Type> EnumerateArgumentTypes()
	{
		for (var i = 0; i < Arguments.Length; i++)
		{
			if (!(Arguments[i] is string))
			{
				throw new InvalidOperationException("Diagnostic Arguments" + (i + 1) + " Name Expected: " + TypeName + "." + MemberName);
			}

			if (i + 1 < Arguments.Length && !(Arguments[i + 1] is string))
			{
				var next = Arguments[++i];
				if (!(next is Type))
				{
					throw new InvalidOperationException("Diagnostic Arguments" + (i + 1) + " Type Expected: " + TypeName + "." + MemberName);
				}

				yield return (Type)next;
			}
			else
			{
				yield return null;
			}
		}
	}
}
