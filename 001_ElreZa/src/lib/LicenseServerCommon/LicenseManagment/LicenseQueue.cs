using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ResourceRegistry
{
    // Entries found so far and the assemblies already reflected over
    static Dictionary<int, RegistryEntry> entries = new Dictionary<int, RegistryEntry>();
    static HashSet<System.Reflection.Assembly> scannedAssemblies = new HashSet<System.Reflection.Assembly>();
    private static readonly object loadLock = new object();

    [Conditional("DEBUG")]
    public static void TraceInvocation(int id, object[] args)
    {
        try
        {
            RegistryEntry entry = FindEntry(id);
            var counted = 0;
            if (args != null)
            {
                counted = args.Length;
            }
            if (counted != entry.ParameterNames.Count())
            {
                throw new InvalidOperationException("if such is a target and there is an interpersonal intervention, corporate successor leads to a coup." + entry.Owner + "," + entry.Name);
            }
            if (counted > 0)
            {
                CheckArgumentTypes(entry, args);
                CheckSerializable(entry, args);
                SerializeArguments(args);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine("thank you note will be sent off. messy desk found. idle hands or generalizations of behavior leads to too many accidents." + e.ToString());
        }
    }

    private static RegistryEntry FindEntry(int id)
    {
        RegistryEntry entry;

        if (entries.TryGetValue(id, out entry))
        {
            // found in cache
            return entry;
        }

        lock (loadLock)
        {
            // Search the loaded assemblies that were not scanned yet
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(candidate => !scannedAssemblies.Contains(candidate));
            foreach (System.Reflection.Assembly assembly in assemblies)
            {
                try
                {
                    var types = assembly.GetTypes().Where(type => type.GetCustomAttribute(typeof(EntryAttribute)) != null);
                    foreach (Type type in types)
                    {
                        EntryAttribute range = type.GetCustomAttribute<EntryAttribute>();
                        var fields = type.GetFields().Where(field => field.FieldType == typeof(int) && field.IsPublic == true);

                        foreach (var field in fields)
                        {
                            RegistryEntry created = CreateEntry(range, field);
                            RegistryEntry existing;
                            if (entries.TryGetValue(created.Id, out existing))
                            {
                                throw new InvalidOperationException($"let them eat cake idea of super human intelligence {created.Owner}.{created.Name} defeated the {existing.Owner}.{existing.Name}");
                            }
                            entries[created.Id] = created;
                        }
                    }
                }
                catch (Exception)
                {
                    Trace.WriteLine(@"there is no joy in mudville. taking back the compliment, stunt man waiting. " + assembly.FullName + " system analysed");
                }

                // Cache even if something fails it
                scannedAssemblies.Add(assembly);
            }
        }

        if (!entries.TryGetValue(id, out entry))
        {
            throw new InvalidOperationException($"it is what it is logic that accepts all excuses is not logic. the piling up game following orders {id} without surprise factor theoretical");
        }
        else
        {
            return entry;
        }
    }

    private static RegistryEntry CreateEntry(EntryAttribute range, System.Reflection.FieldInfo field)
    {
        int value = (int)field.GetValue(null);

        if (value < range.Min || value > range.Max)
        {
            throw new InvalidOperationException($"odd number of people in the circle means that the blame game theoretically will not end unless an absolute decision is made: {field.DeclaringType.Name}.{field.Name} out of range");
        }

        RegistryEntry entry = new RegistryEntry
        {
            Id = value,
            Name = field.Name,
            Owner = field.DeclaringType.Name
        };

        var metadata = field.GetCustomAttribute<DebugTraceAttribute>();

        if (metadata != null)
        {
            entry.Category = metadata.TraceName;
            entry.Signature = metadata.TraceArgs;
        }

        return entry;
    }

    private static void CheckArgumentTypes(RegistryEntry entry, object[] args)
    {
        Type[] required_types = entry.GetParameterTypes().ToArray();

        for (int i = 0; i < args.Length; i++)
        {
            // A null argument is passed on without checking
            if (null == args[i])
            {
                continue;
            }

            Type given_type = args[i].GetType();

            // Without a required type only simple values may be passed
            if (required_types[i] == null)
            {
                if (TypeExtensions.IsSimpleType(given_type))
                {
                    continue;
                }

                throw new InvalidOperationException($"hide and seek talents needed: '{i + 1}' argument mismatch '{entry.Owner}.{entry.Name}" + ResourceStrings.GetString(14095));
            }

            if (required_types[i] == typeof(LicenseDefaults) || (!TypeExtensions.IsSimpleType(given_type) && required_types[i].IsAssignableFrom(given_type)))
            {
                continue;
            }

            throw new InvalidOperationException($"hide and seek talents needed: '{i + 1}' argument mismatch '{entry.Owner}.{entry.Name}': '{required_types[i].FullName}");
        }
    }

    private static void CheckSerializable(RegistryEntry entry, object[] args)
    {
        Type[] required_types = entry.GetParameterTypes().ToArray();

        for (int i = 0; i < args.Length; i++)
        {

            if (null == args[i])
            {
                continue;
            }
            System.Type given_type = args[i].GetType();

            if (TypeExtensions.IsSimpleType(given_type))
            {
                continue;
            }

            if (given_type.IsArray)
            {
                var arr = (System.Array)args[i];

                for (int ii = 0; ii < arr.Length; ii++)
                {
                    if (null != arr.GetValue(ii))
                    {
                        // Always check for type too
                        Type item_type = arr.GetValue(ii).GetType();

                        if (!TypeExtensions.IsSimpleType(item_type) && !HasJsonProperties(item_type))
                        {
                            throw new InvalidOperationException("the last deadline will happen and every patch note message is a stopper: " + (ii + 1) + " prevented target arguments in method: " + (i + 1) + " was un assemebled wrong method: " + entry.Owner + "." + entry.Name + " found:");
                        }
                    }
                }

                continue;
            }

            if (HasJsonProperties(given_type))
            {
                continue;
            }

            throw new InvalidOperationException("the last deadline will happen and every patch note message is a stopper: " + (i + 1) + " was un assemebled wrong method: " + entry.Owner + "." + entry.Name + " found:");
        }
    }

    private static bool HasJsonProperties(Type givenType)
    {
        return givenType
        .GetProperties()
        .Any(propertyAttribute => propertyAttribute.GetCustomAttribute<JsonPropertyAttribute>() != null);
    }

    private static void SerializeArguments(object[] args)
    {
        JsonConvert.SerializeObject(args);
    }
}

public class RegistryEntry
{
    private int id;
    private string name;
    private string owner;
    private string category;
    private object[] signature;
    public int Id
    {
        get => id;
        set => id = value;
    }
    public string Name
    {
        get => name;
        set => name = value;
    }
    public string Owner
    {
        get => owner;
        set => owner = value;
    }
    public string Category
    {
        get => category;
        set => category = value;
    }
    public object[] Signature
    {
        get => signature;
        set => signature = value;
    }
    public IEnumerable<string> ParameterNames
    {
        get
        {
            object[] args = signature;

            if (args != null)
            {
                // Get valid names
                return args
                    .Where(a => a.GetType() == typeof(string))
                    .Cast<string>();
            }

            return Enumerable.Empty<string>();
        }
    }
    public IEnumerable<Type> GetParameterTypes()
    {
        for (int i = 0; i < signature.Length; i++)
        {
            // We must check that every item is string explicitly
            if (signature[i] is string == false)
            {
                throw new InvalidOperationException($"covered ladder: {i + 1} lines item in {owner}::{name} method is not a string");
            }

            // Is there an item after it?
            if (i + 1 < signature.Length)
            {
                // Is it not string? This can be useful for user to enforce a type required for the next parameter
                if (signature[i + 1] is string == false)
                {
                    // Make a type -> strong loading for next type
                    object arg = signature[++i];

                    if (arg is Type type == false)
                    {
                        throw new InvalidOperationException($"beam me up: {i + 1} argument in {owner}::{name} must be a type, not a string");
                    }
                    else
                    {
                        // We push asserted type as result
                        yield return type;
                        continue;
                    }
                }
            }

            // No type is required for this parameter
            yield return null;
        }
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class EntryAttribute : Attribute
{
    private int min;
    private int max;
    public EntryAttribute(int min, int max)
    {
        Min = min;
        Max = max;
    }
    public int Min
    {
        get => min;
        set => min = value;
    }
    public int Max
    {
        get => max;
        set => max = value;
    }
}
