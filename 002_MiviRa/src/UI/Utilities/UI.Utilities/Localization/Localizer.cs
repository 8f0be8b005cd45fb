using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;

/// <summary>
/// Caches one ResourceManager per culture name and switches the static resource holder of type T
/// between them.
/// </summary>
public class LocalizedResourceModel<T> : INotifyPropertyChanged
{
	#region Public variables

	public const string ResourcesSuffix = ".resources";

	#endregion

	#region Constructors

	/// <summary>
	/// Create new strongly typed message provider instance
	/// </summary>
	/// <param name="defaultLocalizedResourceName">Default localized resource name</param>
	/// <param name="messageResourceName">Location of the localized resources</param>
	/// <param name="staticInstance">
	/// A function that returns strongly typed message provider static instance (usually by using reflection)
	/// </param>
	/// <param name="defaultResourceManager">Default resource manager</param>
	public LocalizedResourceModel(
		string defaultLocalizedResourceName, 
		string messageResourceName, 
		Func<T> staticInstance,
		Func<ResourceManager> defaultResourceManager)
	{
		_defaultLocalizedFileName = defaultLocalizedResourceName;
		_messageResourceName      = messageResourceName;
		_staticInstance           = staticInstance;
		_defaultResourceManager   = defaultResourceManager;
		// Seeds the cache with the invariant entry, which ApplyCulture relies on as its fallback
		// when a culture fails to load.
		_resourceManagerStorage.Add(CultureInfo.InvariantCulture.Name, defaultResourceManager());
		// s_instance is static, so there is one per closed type T, shared by every instance. Each
		// construction replaces it.
		s_instance = staticInstance();
	}

	#endregion

	#region Public properties

	/// <summary>
	/// Gets current message provider that defines and holds all messages,
	/// and is updated when culture has changed
	/// </summary>
	public T Instance => s_instance;

	/// <summary>
	/// Gets or sets currect culture name and also raises PropertyChanged event
	/// </summary>
	public virtual string Culture
	{
		get
		{
			return cultureName;
		}
		set
		{
			// The stored name is the one actually applied, so it can differ from value. A name
			// that fails to load stores the invariant name, and setting that same name again
			// retries the load. The event is raised either way.
			if (value != cultureName)
			{
				cultureName = ApplyCulture(value);
				OnPropertyChanged(StringTable.Get(39507));
			}
		}
	}

	/// <summary>
	/// Gets localized message file name
	/// </summary>
	public virtual string BaseName => _defaultLocalizedFileName;

	/// <summary>
	/// Gets full localized resource name
	/// </summary>
	public virtual string ResourceName => BaseName + StringTable.Get(40819);

	/// <summary>
	/// Gets path of localized message file name
	/// </summary>
	public virtual string ResourceLocation => _messageResourceName;

	/// <summary>
	/// Gets localized message file directory path
	/// </summary>
	public virtual string ResourceDirectory => ResourceLocation;

	#endregion

	#region Events

	/// <summary>
	/// Allows bindings to get notified when a message provider static instance 
	/// is changed 
	/// </summary>
	public event PropertyChangedEventHandler? PropertyChanged;

	#endregion

	#region Public methods

	/// <summary>
	/// Manually sets message translation according to culture name
	/// </summary>
	/// <param name="name">culture name</param>
	/// <returns>actual set culture name</returns>
	protected virtual string ApplyCulture(string name)
	{
		ResourceManager value;
		CultureInfo cultureInfo;

		try
		{
			// Any failure, from an unknown culture name to a missing satellite assembly, falls
			// back to the invariant resources instead of throwing.
			value = GetResourceManager(cultureInfo = new CultureInfo(name));
		}
		catch
		{
			value = _resourceManagerStorage[CultureInfo.InvariantCulture.Name];
			cultureInfo = CultureInfo.InvariantCulture;
		}
		// Both fields are static, so the object passed to SetValue is ignored. GetField returns
		// null if T has no such static non-public field, and the call then throws.
		s_instance.GetType()
			.GetField(StringTable.Get(40824), BindingFlags.Static | BindingFlags.NonPublic) // hack
			.SetValue(s_instance, value); // hack
		s_instance.GetType()
			.GetField(StringTable.Get(40722), BindingFlags.Static | BindingFlags.NonPublic) // hack
			.SetValue(s_instance, cultureInfo); // hack
		// Only the calling thread's UI culture changes.
		Thread.CurrentThread.CurrentUICulture = cultureInfo;
		return cultureInfo.Name;
	}

	/// <summary>
	/// Manually returns loads message provider for specified culture info,
	/// saves it internally in the thread-safe storage, so that sanity
	/// is preserved next time it is requested within application lifecycle
	/// </summary>
	/// <param name="cultureInfo"></param>
	public ResourceManager GetResourceManager(CultureInfo cultureInfo)
	{
		Assembly? assembly = null;
		string[] resources;
		var valResourceName = ResourceName;

		if (TryGetResourceManager(cultureInfo.Name, out var resourceManager))
			return resourceManager;

		try
		{
			var loaded = AppDomain.CurrentDomain.GetAssemblies();
			// Matches loaded assemblies on name and culture, both case-insensitively, before
			// loading anything from disk.
			foreach (var current in loaded)
			{
				var assName = new AssemblyName(current.FullName!);

				if (string.Compare(assName.Name, valResourceName, true) == 0
					&& string.Compare(assName.CultureInfo.Name, cultureInfo.Name, true) == 0)
				{
					assembly = current;
					break;
				}
			}

			if (assembly == null)
				assembly = Assembly.LoadFrom(Path.Combine(ResourceDirectory, cultureInfo.Name + StringTable.Get(40738) + ResourceName + StringTable.Get(40647)));
		}
		catch (Exception)
		{
			// Any failure in the search or in the culture-specific load retries with the path
			// without the culture prefix. A failure here propagates to the caller.
			assembly = Assembly.LoadFrom(Path.Combine(ResourceDirectory, StringTable.Get(40642) + ResourceName + StringTable.Get(40647)));
		}
		resources  = assembly.GetManifestResourceNames();
		// The base name is the first manifest resource name with the suffix length trimmed, so the
		// assembly needs at least one manifest resource.
		resourceManager   = new ResourceManager(
			resources[0].Substring(
				0,  
				resources[0].Length - StringTable.Get(40654).Length), 
			assembly);
		// Dictionary.Add throws ArgumentException if the culture name is already stored.
		SetResourceManager(cultureInfo.Name, resourceManager);
		return resourceManager;
	}
	
	/// <summary>
	/// Tries to retrieve cached message provider instance for a given culture name
	/// </summary>
	/// <param name="cultureName">Culture name to retrieve cached message provider</param>
	/// <param name="resourceManager">An output variable of a message provider instance</param>
	/// <returns>If cached, returns true, otherwise false</returns>
	private bool TryGetResourceManager(string cultureName, out ResourceManager resourceManager)
	{
		var syncToken = _syncTokenStorage;
		var lockTaken = false;
		try
		{
			// The ref lockTaken overload lets the finally block release the lock only if it was
			// acquired.
			Monitor.Enter(syncToken, ref lockTaken);
			return _resourceManagerStorage.TryGetValue(cultureName, out resourceManager);
		}
		finally
		{
			if (lockTaken) Monitor.Exit(syncToken);
		}
	}

	/// <summary>
	/// Stores the message provider for a culture name
	/// </summary>
	/// <param name="cultureName">Culture name</param>
	/// <param name="resourceManager">Message provider instance</param>
	private void SetResourceManager(string cultureName, ResourceManager resourceManager)
	{
		var syncToken = _syncTokenStorage;
		var lockTaken = false;
		try
		{
			Monitor.Enter(syncToken, ref lockTaken);
			_resourceManagerStorage.Add(cultureName, resourceManager);
		}
		finally
		{
			if (lockTaken) Monitor.Exit(syncToken);
		}
	}
	
	#endregion

	#region Protected methods

	/// <summary>
	/// Raise page-defined bindings that are wired up to the generic
	/// PropertyChanged event.
	/// </summary>
	/// <param name="propertyName">The name of the property that has changed</param>
	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	#region Private variables

	/// <summary>
	/// Starts null, so the first assignment of any name always applies.
	/// </summary>
	protected string cultureName;
	
	private readonly string _defaultLocalizedFileName;
	private readonly string _messageResourceName;
	private static T s_instance;
	private Func<T> _staticInstance;
	private readonly Dictionary<string, ResourceManager> _resourceManagerStorage = new();
	private readonly object _syncTokenStorage = new();
	private Func<ResourceManager> _defaultResourceManager;

	#endregion
}
