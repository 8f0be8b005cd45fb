/*
 * Loads culture-specific ResourceManagers from satellite resource assemblies and switches a shared
 * T instance over to them. Setting Culture calls ApplyCulture. ApplyCulture gets a manager from
 * GetResourceManager, which uses the per-culture cache, a loaded assembly or an assembly loaded
 * from LoadPath. On any failure it falls back to the invariant manager. It then writes the manager
 * and culture into two static non-public fields of the instance's type, sets the thread's UI
 * culture and raises PropertyChanged. The constructor must run first: it seeds the invariant
 * manager and creates the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;

public class LocalizedResources<T> : INotifyPropertyChanged
{
    public const string ResourcesSuffix = ".resources";
    /// <summary>
    /// Holds the name returned by ApplyCulture, so after a fallback it is the invariant culture's
    /// name rather than the requested one.
    /// </summary>
    protected string CultureName;
    private readonly string baseName;
    private readonly string locationPath;
    private PropertyChangedEventHandler propertyChanged;
    /// <summary>
    /// Static per closed generic type, so every LocalizedResources&lt;T&gt; with the same T shares
    /// one instance, and each constructor call replaces it.
    /// </summary>
    private static T instance;
    private Func<T> instanceFactory;
    private Func<ResourceManager> resourceManagerFactory;

    /// <summary>
    /// Maps culture names to managers; reads and writes after construction go through syncRoot, and
    /// the invariant entry is the fallback ApplyCulture depends on.
    /// </summary>
    private readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();
    private readonly object syncRoot = new object();

    public LocalizedResources(string baseName, string locationPath, Func<T> instanceFactory, Func<ResourceManager> resourceManagerFactory)
    {
        this.baseName = baseName;
        this.locationPath = locationPath;
        this.instanceFactory = instanceFactory;
        this.resourceManagerFactory = resourceManagerFactory;
        // The invariant entry must exist before any Culture assignment, because ApplyCulture's
        // catch block indexes it directly and would throw KeyNotFoundException without it.
        this.resourceManagers.Add(System.Globalization.CultureInfo.InvariantCulture.Name, resourceManagerFactory());
        LocalizedResources<T>.instance = instanceFactory();
    }

    public T Instance => LocalizedResources<T>.instance;

    public virtual string Culture
    {
        get
        {
            return CultureName;
        }
        set
        {
            // The comparison is with the normalized name stored last time, so a value such as
            // "en-us" differs from a stored "en-US" and reapplies the culture and raises the event
            // again.
            if (value != CultureName)
            {
                this.CultureName = ApplyCulture(value);
                this.OnPropertyChanged(ResourceStrings.GetString(22024));
            }
        }
    }

    public virtual string BaseName
    {
        get { return this.baseName; }
    }

    public virtual string ResourceFileName
    {
        get { return this.BaseName + ResourceStrings.GetString(22027); }
    }

    public virtual string LocationPath
    {
        get { return this.locationPath; }
    }

    /// <summary>
    /// Defaults to LocationPath; GetResourceManager resolves both assembly file paths against this,
    /// so a subclass can redirect loading by overriding it.
    /// </summary>
    public virtual string LoadPath
    {
        get { return this.LocationPath; }
    }

    /// <summary>
    /// Handlers are combined lock-free: each attempt builds a new delegate from the current value
    /// and stores it only if no other thread changed the field meanwhile, otherwise it retries with
    /// the value it found.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler? handler = this.propertyChanged;
            PropertyChangedEventHandler? compareHandler;
            do
            {
                compareHandler = handler;
                handler = Interlocked.CompareExchange(ref this.propertyChanged, compareHandler + value, compareHandler);
            }
            while ((object?)handler != (object?)compareHandler);
        }
        remove
        {
            PropertyChangedEventHandler? handler = this.propertyChanged;
            PropertyChangedEventHandler? compareHandler;
            do
            {
                compareHandler = handler;
                handler = Interlocked.CompareExchange(ref this.propertyChanged, compareHandler - value, compareHandler);
            }
            while ((object?)handler != (object?)compareHandler);
        }
    }

    /// <summary>
    /// Any exception from building the CultureInfo or loading its resources is caught, so an
    /// unknown name or missing satellite assembly silently selects the invariant manager and
    /// culture.
    /// </summary>
    protected virtual string ApplyCulture(string cultureName)
    {
        ResourceManager rm;
        System.Globalization.CultureInfo culture;
        try
        {
            rm = this.GetResourceManager(culture = new System.Globalization.CultureInfo(cultureName));
        }
        catch
        {
            rm = this.resourceManagers[System.Globalization.CultureInfo.InvariantCulture.Name];
            culture = System.Globalization.CultureInfo.InvariantCulture;
        }
        // The instance's runtime type must declare both static non-public fields, or GetField
        // returns null and the call throws; because the fields are static, SetValue ignores the
        // instance argument.
        LocalizedResources<T>.instance!.GetType().GetField(ResourceStrings.GetString(22270), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(LocalizedResources<T>.instance, rm);
        LocalizedResources<T>.instance!.GetType().GetField(ResourceStrings.GetString(22226), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(LocalizedResources<T>.instance, culture);
        // Setting CurrentUICulture affects only the calling thread, and
        // SupportedCulture.FromCurrentThread reads this value.
        Thread.CurrentThread.CurrentUICulture = culture;
        return culture.Name;
    }

    /// <summary>
    /// 以给定的语言环境设置，加载语言资源
    /// </summary>
    /// <param name="culture">语言环境</param>
    /// <returns>资源管理器</returns>
    public ResourceManager GetResourceManager(System.Globalization.CultureInfo culture)
    {
        Assembly assembly = null;

        string mainResName = this.ResourceFileName;
        string resname = mainResName;
        if (!this.TryGetResourceManager(culture.Name, out ResourceManager resManager))
        {
            if (assembly == null)
            {
                try
                {
                    foreach (var item in System.AppDomain.CurrentDomain.GetAssemblies())
                    {
                        System.Reflection.AssemblyName itemName = new System.Reflection.AssemblyName(item.FullName);
                        if (string.Compare(itemName.Name, resname, true) == 0
                            && string.Compare(itemName.CultureInfo.Name, culture.Name, true) == 0)
                        {
                            assembly = item;
                            break;
                        }
                    }

                    if (assembly == null)
                    {
                        // When nothing loaded matches, it loads a file from LoadPath whose name is
                        // built from the culture name, resource strings and ResourceFileName.
                        assembly = Assembly.LoadFrom(System.IO.Path.Combine(this.LoadPath, culture.Name + ResourceStrings.GetString(22220) + mainResName + ResourceStrings.GetString(22222)));
                    }
                }
                catch (Exception)
                {
                    // Any failure in the search or the culture-specific load falls through to a
                    // second path without the culture name; an exception here propagates to the
                    // caller, which ApplyCulture catches.
                    assembly = Assembly.LoadFrom(System.IO.Path.Combine(this.LoadPath, ResourceStrings.GetString(22197) + mainResName + ResourceStrings.GetString(22222)));
                }
            }

            // 包含应用程序资源的资源文件的名称
            string[] resource_names = assembly.GetManifestResourceNames();
            // 构造资源管理器

            resManager = new ResourceManager(resource_names[0].Substring(0, resource_names[0].Length - ResourceStrings.GetString(22195).Length), assembly);
            if (resManager == null)
            {
                throw new ArgumentException(ResourceStrings.GetString(22176));
            }
            // Caches the manager so later switches to the same culture skip assembly lookup and
            // loading.
            this.AddResourceManager(culture.Name, resManager);
        }
        return resManager;
    }

    private bool TryGetResourceManager(string culture, out ResourceManager dic)
    {
        lock (this.syncRoot)
        {
            return this.resourceManagers.TryGetValue(culture, out dic);
        }
    }

    private void AddResourceManager(string culture, ResourceManager dic)
    {
        lock (this.syncRoot)
        {
            this.resourceManagers.Add(culture, dic);
        }
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        // Copying the delegate to a local keeps a concurrent remove from clearing the field
        // between the null check and the call.
        PropertyChangedEventHandler? handler = this.propertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
