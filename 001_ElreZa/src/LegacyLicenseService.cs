/*
 * Drives a legacy license server and its HTTP-style API. Start stores the server context,
 * subscribes handlers to its license events and to LicenseSyncWorker.FilesChanged, then rebuilds
 * and prunes per-slot files. Each request opens a slot file and each release closes and deletes
 * it. LicenseSyncWorker polls the slot rows every five seconds and raises FilesChanged when a
 * restart is pending or the checksum of the legacy records differs from the stored one.
 * SyncLicenses imports the in-range records under a write lock and stores the new checksum, so
 * later passes stay quiet until the files change. ApiRequestProcessor routes each envelope by
 * lowercased method and path to a handler that maps JSON to Configuration calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using PellaRix;

/// <summary>
/// Start must run before Resume, because Start hands the context to the worker and subscribes
/// SyncLicenses, and SyncLicenses reads Catalog.
/// </summary>
public class LegacyLicenseService : ILegacyLicenseService, IDisposable
{
    /// <summary>
    /// Number of slot rows the worker polls (rows 0 through 4) and the limit passed to the
    /// file-deletion calls when the legacy server is disabled.
    /// </summary>
    public const int SlotLimit = 5;


    private readonly ILicenseLegacyServerConfigurationEffective serverConfiguration = null;
    private readonly ILockProvider lockProvider = null;
    private readonly ConfigCommitter licenseModel = null;
    private readonly LicenseSyncWorker server = null;
    private readonly LicenseFileWatcher resourceService = null;
    private readonly LicenseLegacyWriter expiryService = null;
    private readonly LicenseFileManager2 fileService = null;
    private readonly SlotStore dataService = null;
    /// <summary>
    /// Null until Start assigns the context; the event handlers, LoadLicenses, SaveLicenses and
    /// IsWithinSlotRange all read it.
    /// </summary>
    private ServerContextBase catalog = null;
    private readonly ILogger logger;


    public LegacyLicenseService( ILicenseLegacyServerConfigurationEffective configuration, ILockProvider locks, ConfigCommitter committer, ILogger<LicenseServerLogCategory> logger, LicenseSyncWorker syncWorker, LicenseFileWatcher fileWatcher, LicenseLegacyWriter legacyWriter, LicenseFileManager2 fileManager, SlotStore slotStore )
    {
        serverConfiguration = configuration;
        lockProvider = locks;
        licenseModel = committer;
        this.logger = logger;
        server = syncWorker;
        this.resourceService = fileWatcher;
        this.expiryService = legacyWriter;
        this.fileService = fileManager;
        this.dataService = slotStore;
    }

    public ILicenseLegacyServerConfigurationEffective ServerConfiguration => serverConfiguration;
    public ILockProvider LockProvider => lockProvider;
    public ConfigCommitter LicenseModel => licenseModel;
    public ILogger Logger => logger;
    public LicenseSyncWorker Server => server;
    public LicenseFileWatcher ResourceService => resourceService;
    public LicenseLegacyWriter ExpiryService => expiryService;
    public LicenseFileManager2 FileService => fileService;
    public SlotStore DataService => dataService;
    public ServerContextBase Catalog { get => catalog; protected set => catalog = value; }


    public virtual void Start( IServerContract contract, ServerContextBase context )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000100), new Object[] { ((ILicenseCarrier)context).GetStatus(false, false) });
        Catalog = context;
        // CreateDirectory does nothing if the folder already exists, so repeated starts are
        // harmless.
        Directory.CreateDirectory( ServerConfiguration.LicenseFilesFolderPath );

        // The worker gets the context and SyncLicenses is subscribed before the enabled check, so
        // lease-file syncing is wired up in both branches.
        Server.SetLicense( context );
        Server.FilesChanged += this.SyncLicenses;

        if ( ServerConfiguration.IsLegacyServerEnabled )
        {
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000110), Array.Empty< Object >() );
            Catalog.LicenseRequested += this.OnLicenseRequested;
            Catalog.LicenseReturned += this.OnLicenseReturned;
            Catalog.LicenseChanged += this.OnLicenseChanged;
            Catalog.LicenseReleased += this.OnLicenseReleased;
            Catalog.ServerEvent += this.OnServerEvent;

            // LoadLicenses runs first, so slot files for live single-mode sessions are reopened
            // before SaveLicenses deletes the files of sessions that no longer exist.
            LoadLicenses();
            SaveLicenses();

            ResourceService.Handle( contract );
        }
        else
        {
            // When the legacy server is off, no catalog events are subscribed and the existing
            // slot files are cleared instead.
            DisableLegacyServer();
        }

        // Runs in both branches; its exceptions are logged and swallowed, so Start completes even
        // if the ini write fails.
        EnsureLicenseFiles();
    }

    /// <summary>
    /// Starts the polling worker and the file watcher; the worker's first pass raises FilesChanged
    /// because a restart is pending at construction.
    /// </summary>
    public virtual void Resume()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000120), Array.Empty<Object>() );
        Server.Start();
        ResourceService.Start();
    }

    public virtual void Pause()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000130), Array.Empty< Object >() );
        Server.Stop();
        ResourceService.Stop();
    }

    /// <summary>
    /// The pending restart makes the next pass raise FilesChanged whatever the files hold; Wake
    /// only prompts the worker if it is running.
    /// </summary>
    public virtual void Shutdown()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000310), Array.Empty< Object >() );
        Server.RequestRestart();
        Server.Wake();
    }


    /// <summary>
    /// Each request gets its own slot file whose path comes from the client's total and available
    /// counts, so one row/column pair maps to one file.
    /// </summary>
    protected virtual void OnLicenseRequested( object sender, ProductEventArgs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000140), new Object[] { args.ClientInfo.GetState( false ) } );

        SlotItem item = new SlotItem
        {
            Label = FileService.GetFilePath( args.ClientInfo.TotalCount,args.ClientInfo.AvailableCount ),
            Row = args.ClientInfo.TotalCount,
            Column = args.ClientInfo.AvailableCount,
            Bin = Bin.Current,
            Code = args.ProductInfo.Owner.Name,
            Tag = args.ProductInfo.Owner.Edition
        };

        // The pattern match fails when CreateFileStream returns anything other than a FileStream,
        // null included; the request is then left unhandled and no state is attached.
        if( FileService.CreateFileStream( item.Label ) is System.IO.FileStream stream )
        {
            item.Stream = stream;
            args.IsHandled = true;
            // The open stream travels with the SlotItem as the event state, so the file stays open
            // for as long as the slot is held.
            args.State = item;
        }
        else
        {
            args.IsHandled = false;
        }

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000150), new Object[] { args.IsHandled } );
    }

    /// <summary>
    /// The cast throws InvalidCastException if the payload is not a SlotItem; a null payload passes
    /// the cast and is added as null.
    /// </summary>
    protected virtual void OnLicenseReturned( object sender, ActivationEventArgs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000160), new Object[] { args.ServerContext } );
        var item = (SlotItem)args.Payload;
        DataService.Add( item );
    }

    protected virtual void OnLicenseChanged( object sender, SessionEventArgs args )
    {
    }

    /// <summary>
    /// Reverses OnLicenseRequested: the slot record is removed from the store by its row and
    /// column, and then its file is deleted.
    /// </summary>
    protected virtual void OnLicenseReleased( object sender, ReportEventArgs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000170), new Object[] { args.ClientInfo.GetState( false ), args.ReportInfo } );

        SlotItem item = DataService.TakeAt( args.ClientInfo.TotalCount,args.ClientInfo.AvailableCount );

        if( item != null )
        {
            // The stream is closed before the delete so that this service no longer holds the file
            // open when it is removed.
            item.Stream.Dispose( );
            item.Stream = null;
        }

        FileService.DeleteFileQuickly( item.Label );
    }

    protected virtual void OnServerEvent( object sender, LicenseOptionsEventArgs args )
    {
    }

    /// <summary>
    /// Runs on the worker's thread each time the worker raises FilesChanged.
    /// </summary>
    protected void SyncLicenses( object sender, FilesChangedEventArgs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000360), Array.Empty< Object >() );

        // The event carries records from every bin; only those in the legacy bin are synchronised.
        var licenseItems = args.Files.Where( r => r.Bin == Bin.Legacy ).ToArray();
        // Records outside the license's slot limits are dropped, e.g. 4 legacy records with one
        // out of range import only 3 and log both counts.
        var validItems = licenseItems.Where( this.IsWithinSlotRange ).ToArray();

        if( validItems.Length < licenseItems.Length )
        {
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000430), new Object[] { licenseItems.Length, validItems.Length } );
        }

        // The lock is released when the method returns, so the import and the checksum update
        // happen under one write lock.
        using var lockHandle = LockProvider.WriteLock();
        Catalog.ImportCounters( validItems );
        // The checksum covers every legacy record, out-of-range ones included, matching what
        // RunIteration compares, so dropped records do not make every later pass fire again.
        Server.ComputeChecksum( licenseItems );
    }

    /// <summary>
    /// Rebuilds the slot store after a start: each single-mode session across all groups gets a
    /// SlotItem keyed by its counts, with its file reopened.
    /// </summary>
    protected void LoadLicenses()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000370), Array.Empty< Object >() );

        foreach( ILicenseSession session in Catalog.SessionGroups.SelectMany( s => s ).Where( s => s.Mode == LicenseMode.Single ) )
        {
            // Code and Tag come from the first user's product and are null when the session has no
            // users or that user has no product.
            SlotItem item = new SlotItem
            {
                Label = FileService.GetFilePath( session.TotalCount,session.AvailableCount ),
                Row = session.TotalCount,
                Column = session.AvailableCount,
                Bin = Bin.Current,
                Code = session.Users.FirstOrDefault()?.Product?.Name,
                Tag = session.Users.FirstOrDefault()?.Product?.Edition
            };

            // The result is stored whatever CreateFileStream returns, unlike OnLicenseRequested,
            // which checks for a FileStream.
            item.Stream = FileService.CreateFileStream( item.Label );
            DataService.Add( item );
        }
    }

    /// <summary>
    /// Deletes current-bin slot files that no longer match any session; row index is read from
    /// group index of SessionGroups.
    /// </summary>
    protected void SaveLicenses()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000380), Array.Empty< Object >() );

        // Iterates index from 0 to License.Flags minus one and indexes SessionGroups with it, so
        // SessionGroups needs at least that many entries.
        for( int index = 0; index < Catalog.License.Flags; ++index )
        {
            foreach( SlotItem item in FileService.EnumerateAllRecords( index,0 ).Where( r => r.Bin == Bin.Current ) )
            {
                // A file is kept if any session in the same group has its column as
                // AvailableCount; e.g. sessions with counts 1 and 3 keep columns 1 and 3 and
                // delete column 2.
                if( Catalog.SessionGroups[index].Any( r => r.AvailableCount == item.Column ) )
                {
                    continue;
                }

                FileService.DeleteFile( item.Label );
            }
        }
    }

    /// <summary>
    /// Clears the slot files up to SlotLimit through both the legacy writer and the file manager,
    /// with format detection between the two calls.
    /// </summary>
    protected void DisableLegacyServer()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000440), Array.Empty< Object >() );
        ExpiryService.DeleteLicenseFiles( SlotLimit );
        ExpiryService.DetectFileFormat( true );
        FileService.PurgeAll( SlotLimit );
    }

    /// <summary>
    /// Records in an ini file under the common application data folder where the slot files live.
    /// </summary>
    protected void EnsureLicenseFiles()
    {
        try
        {
            string iniPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),ResourceStrings.GetString(8051) );
            string folderPath = ServerConfiguration.LicenseFilesFolderPath;

            // With the legacy server off, the ini points to a fixed folder under common
            // application data instead of the configured one.
            if( !ServerConfiguration.IsLegacyServerEnabled )
            {
                folderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),ResourceStrings.GetString(7948) );
            }

            // Existence is read before the write, so the attributes below are applied only when
            // this call created the file.
            bool exists = System.IO.File.Exists( iniPath );
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000760), new Object[] { iniPath,folderPath,exists } );

            IniFileReader.WriteValue( iniPath,ResourceStrings.GetString(8150),ResourceStrings.GetString(8118),folderPath );

            if( !exists )
            {
                FileAttributeSetter.Apply( new FileInfo( iniPath ) );
            }
        }
        catch( Exception ex )
        {
            LogHelper.LogError( Logger, ex, new Microsoft.Extensions.Logging.EventId(1030000770), Array.Empty< Object >() );
        }
    }

    /// <summary>
    /// Only the sync worker is disposed here; the other services are owned by whoever supplied
    /// them.
    /// </summary>
    public void Dispose()
    {
        Server.Dispose();
    }


    /// <summary>
    /// Delegates the range test for a record's row and column to ArrayBitExtensions against the
    /// current license.
    /// </summary>
    private bool IsWithinSlotRange( SlotItem item ) => ArrayBitExtensions.IsWithinLimit( Catalog.License, item.Row, item.Column );
}

/// <summary>
/// Carries the HTTP status that Process returns when a request fails.
/// </summary>
public class HttpStatusException : Exception
{
    private System.Net.HttpStatusCode statusCode;


    public HttpStatusException( string message, System.Net.HttpStatusCode statusCode ) : base( message )
    {
        this.StatusCode = statusCode;
    }

    /// <summary>
    /// A default error kind maps to 200 and any other to 500; the handlers throw only for
    /// non-default kinds, so their status is always 500.
    /// </summary>
    public HttpStatusException( string message, LicenseErrorKind errorKind ) : base( message )
    {
        this.StatusCode = errorKind == default( LicenseErrorKind ) ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.InternalServerError;
    }

    public System.Net.HttpStatusCode StatusCode { get => statusCode; private set => statusCode = value; }
}

public partial class ApiRequestProcessor
{
    /// <summary>
    /// Keys combine a lowercased method, a separator string and a lowercased path; each handler
    /// gets the parsed query and the decoded body and returns a response body or null.
    /// </summary>
    protected Dictionary< string,Func< System.Collections.Specialized.NameValueCollection,string,string > > handlers = null;
    private IServerContract configuration = null;
    private readonly ILogger logger;


    public ApiRequestProcessor( ILogger<LicenseServerLogCategory> logger )
    {
        this.logger = logger;
        // The collection initializer calls Add, so two entries that resolve to the same key throw
        // ArgumentException when the processor is constructed.
        handlers = new Dictionary< string,Func< System.Collections.Specialized.NameValueCollection,string,string > >
        {
            { ResourceStrings.GetString(4291), this.ExecuteSettingsQuery },
            { ResourceStrings.GetString(8025), this.ExecuteDetailsQuery },
            { ResourceStrings.GetString(7995), this.ExecuteLicenseInfoQuery },
            { ResourceStrings.GetString(1573), this.ExecuteActivateQuery },
            { ResourceStrings.GetString(1776), this.ExecuteDeactivateQuery },
            { ResourceStrings.GetString(1747), this.ExecuteStatusQuery },
            { ResourceStrings.GetString(1699), this.ExecuteHealthQuery }
        };
    }

    public ILogger Logger => logger;
    public IServerContract Configuration { get => configuration; private set => configuration = value; }


    /// <summary>
    /// Must run before Process: every handler calls Configuration, and a null Configuration
    /// surfaces as a 500 response through the general catch.
    /// </summary>
    public void SetConfiguration( IServerContract contract )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000610), Array.Empty< Object >() );
        Configuration = contract;
    }

    /// <summary>
    /// Returns a LicenseDocument and does not throw: any exception is converted to a status code
    /// and logged.
    /// </summary>
    public LicenseDocument Process( ServerEnvelope envelope )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000620), Array.Empty< Object >() );

        try
        {
            if( string.IsNullOrEmpty( envelope.Method ) ) throw new HttpStatusException( ResourceStrings.GetString(1354),System.Net.HttpStatusCode.BadRequest );
            if( string.IsNullOrEmpty( envelope.Url ) ) throw new HttpStatusException( ResourceStrings.GetString(1339),System.Net.HttpStatusCode.BadRequest );

            // Only the text before the first '?' is the path and only the part between the first
            // and second '?' is the query; "a?b?c" gives path "a" and query "b".
            string[] urlParts = envelope.Url.Split( '?' );
            string path = urlParts[0];
            // With no '?' the query collection is parsed from an empty string and is empty.
            var query = System.Web.HttpUtility.ParseQueryString( urlParts.Length >= 2 ? urlParts[1] : "" );
            // Lowercasing both parts makes matching case-insensitive, so "GET" and "get" on the
            // same path find the same handler.
            string key = envelope.Method.ToLower() + ResourceStrings.GetString(1321) + path.ToLower();

            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000630), new Object[] { key } );

            if( handlers.TryGetValue( key, out Func< System.Collections.Specialized.NameValueCollection,string,string > handler ) )
            {
                LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000640), Array.Empty< Object >() );
                // The payload is base64 of UTF-8 text; an empty or null payload gives the handler
                // a null body, and bad base64 throws FormatException, which becomes a 500.
                string requestBody = !string.IsNullOrEmpty( envelope.Payload ) ? System.Text.Encoding.UTF8.GetString( Convert.FromBase64String( envelope.Payload ) ) : null;
                string responseBody = handler( query, requestBody );
                // A handler that returns null or an empty string produces a 200 document with a
                // null payload.
                string encodedResponse = !string.IsNullOrEmpty( responseBody ) ? Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( responseBody ) ) : null;
                LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000650), Array.Empty< Object >() );

                return new LicenseDocument
                {
                    Status = 200,
                    Payload = encodedResponse
                };
            }
            else
            {
                throw new HttpStatusException( ResourceStrings.GetString(1323),System.Net.HttpStatusCode.NotFound );
            }
        }
        catch (HttpStatusException ex)
        {
            // Failures raised with an explicit status (400 for a missing method or URL, 404 for an
            // unknown route) keep that status.
            LogHelper.LogError( Logger, ex, new Microsoft.Extensions.Logging.EventId(1030000660), Array.Empty< Object >() );
            return new LicenseDocument
            {
                Status = (int)ex.StatusCode
            };
        }
        catch (Exception ex)
        {
            // Any other exception, such as a JSON or decoding error, becomes a 500.
            LogHelper.LogError( Logger, ex, new Microsoft.Extensions.Logging.EventId(1030000670), Array.Empty< Object >() );
            return new LicenseDocument
            {
                Status = (int)System.Net.HttpStatusCode.InternalServerError
            };
        }
    }

    protected string ExecuteSettingsQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000680), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< LicenseResource2 >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.RequestLicense(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000690), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteDetailsQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000700), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< ProductRequest >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.QueryServerInfo(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000710), Array.Empty< Object >() );
        return response;
    }

    /// <summary>
    /// Builds the license view for one client from query parameters and returns it as JSON.
    /// </summary>
    protected string ExecuteLicenseInfoQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        PellaRix.LicenseResourceType resourceType;
        string clientName;
        string productVersion;
        string productEdition;
        string clientVersion;

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000720), Array.Empty< Object >() );

        try
        {
            // NameValueCollection returns null for a missing key, so only Enum.Parse can fail
            // here, on a null or unknown type name; that failure becomes a 400.
            resourceType = (PellaRix.LicenseResourceType)Enum.Parse( typeof(PellaRix.LicenseResourceType),query[ ResourceStrings.GetString(1484) ] );
            clientName = query[ ResourceStrings.GetString(14038) ];
            productVersion = query[ ResourceStrings.GetString(14021) ];
            productEdition = query[ ResourceStrings.GetString(14004) ];
            clientVersion = query[ ResourceStrings.GetString(14013) ];
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000740), new Object[] { resourceType,clientName,productVersion,productEdition,clientVersion } );
        }
        catch( Exception ex )
        {
            LogHelper.LogError( Logger, ex, new Microsoft.Extensions.Logging.EventId(1030000730), Array.Empty< Object >() );
            throw new HttpStatusException( ResourceStrings.GetString(13985),System.Net.HttpStatusCode.BadRequest );
        }

        var bundle = new LicenseBundle();
        var resources = new List< LicenseResource4 >();
        bool includeHidden = false;

        // Hidden quotas are listed only for client versions of at least 3.54: "3.54" and "4.0"
        // qualify, "3.6" is 3.6 (minor 6 < 54) and does not, and "4" fails TryParse.
        if( clientVersion != null && Version.TryParse( clientVersion, out Version version ) && ( version >= new Version(3,54) ) )
        {
            includeHidden = true;
        }

        var product = new ProductInfo
        {
            Name = clientName,
            Version = productVersion,
            Edition = productEdition
        };

        // Called with true before listing, so the listing below reflects that processing run.
        Configuration.RunProcessing( true );

        foreach( var group in Configuration.ListLicenses( true,true,true ) )
        {
            // The break at the end of this loop means only the first resource of the requested
            // type is taken from each group.
            foreach( var resource in group.Items.Where( r => r.ResourceType == resourceType ) )
            {
                bundle.ResourceType = resource.ResourceType;

                foreach( var quota in resource.Quotas )
                {
                    if( includeHidden || !quota.IsT1 )
                    {
                        // The description is the code of the first activation whose owner matches
                        // the requesting product, or null if none matches.
                        string description = quota.Base.FirstOrDefault( r => ProductInfo.IsSameProduct( r.Owner,product,true ) )?.Code;

                        LicenseResource4 entry = new LicenseResource4
                        {
                            ResourceType = resourceType,
                            Name = quota.Sign,
                            Description = description,
                            IsEnabled = quota.ServerDynamic,
                            IsHidden = quota.IsT1,
                            Activations = quota.Base.Select( r => new ActivationInfo2( r.Owner,r.Host,r.Tag,r.ExpiresAt ) ).ToArray()
                        };

                        resources.Add( entry );
                    }
                }

                // The resources list accumulates across groups, but these bundle fields are
                // overwritten by each group that has a matching resource, so the last such group
                // wins.
                bundle.Count = resource.Usage;
                bundle.FeatureIds = resource.Categories;
                bundle.ModuleIds = resource.Ids;
                bundle.ProductIds = resource.Flags;
                bundle.Revision = resource.Version;
                bundle.Policy = resource.Level;
                bundle.MaxSeats = resource.Rank;
                bundle.MaxUsers = resource.Weight;
                // IsTrial is true when the client name equals this machine's name, compared
                // case-insensitively.
                bundle.IsTrial = string.Compare( clientName,System.Environment.MachineName,true ) == 0;

                break;
            }
        }

        // If no group has a matching resource, the bundle is serialised with an empty resource
        // list and default values in its other fields.
        bundle.Resources = resources.ToArray();
        string response = Newtonsoft.Json.JsonConvert.SerializeObject(bundle);

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000750), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteActivateQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000780), Array.Empty< Object >() );
        JsonModel24 request = Newtonsoft.Json.JsonConvert.DeserializeObject< JsonModel24 >(body);
        LicenseErrorKind result = Configuration.RemoveEntry(request);

        // A non-default result becomes an HttpStatusException, which Process turns into a 500
        // response.
        if( result != default( LicenseErrorKind ) )
        {
            throw new HttpStatusException( ResourceStrings.GetString(13395),result );
        }

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000790), Array.Empty< Object >() );
        // A null return makes Process send a 200 response with no payload.
        return null;
    }

    protected string ExecuteDeactivateQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000800), Array.Empty< Object >() );
        ClientInfo request = Newtonsoft.Json.JsonConvert.DeserializeObject< ClientInfo >(body);
        LicenseErrorKind result = Configuration.ReleaseLicense(request);

        if( result != default( LicenseErrorKind ) )
        {
            throw new HttpStatusException( ResourceStrings.GetString(13348),result );
        }

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000810), Array.Empty< Object >() );
        return null;
    }

    protected string ExecuteStatusQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000900), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< LicenseDetails >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.ListProducts(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000910), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteHealthQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000920), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< LicenseRecord >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.CountLicenses(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000930), Array.Empty< Object >() );
        return response;
    }
}

/// <summary>
/// The lease files that LicenseFileManager2 read, when they changed
/// </summary>
public class FilesChangedEventArgs : EventArgs
{
    public FilesChangedEventArgs( SlotItem[] files )
    {
        Files = files;
    }

    public SlotItem[] Files { get; }
}

/// <summary>
/// Reads the lease files of the legacy clients (LicenseFileManager2) periodically and raises FilesChanged
/// when the clients' files differ from those last synchronised (ComputeChecksum) or a restart was requested
/// </summary>
public class LicenseSyncWorker : PeriodicWorker
{
    private readonly LicenseFileManager2 fileService;
    private readonly ILogger logger;
    private ServerContextBase license;
    private uint checksum;
    /// <summary>
    /// Starts true, so the first pass after Start raises FilesChanged even if the files match the
    /// stored checksum.
    /// </summary>
    private bool restartRequested = true;

    /// <summary>
    /// The base class runs RunIteration on a five-second period on a thread with the given name.
    /// </summary>
    public LicenseSyncWorker( LicenseFileManager2 fileManager, ILogger<LicenseServerLogCategory> logger ) : base( TimeSpan.FromSeconds(5), "License Management Server.Lease Files Thread" )
    {
        this.fileService = fileManager;
        this.logger = logger;
    }

    public event EventHandler< FilesChangedEventArgs > FilesChanged;

    public ServerContextBase License => license;

    public void SetLicense( ServerContextBase context )
    {
        license = context;
    }

    /// <summary>The next pass raises FilesChanged whatever the files are</summary>
    public void RequestRestart()
    {
        restartRequested = true;
    }

    /// <summary>Remembers the files as synchronised</summary>
    public uint ComputeChecksum( SlotItem[] items )
    {
        // Called by SyncLicenses after each import, so RunIteration then compares the files
        // against the set that was last imported.
        checksum = Checksum( items );
        return checksum;
    }

    /// <summary>While the legacy server does not run there is nothing to wake: a requested restart waits for Start</summary>
    public override void Wake()
    {
        // worker is the base class's thread field; while it is null the wake is skipped and the
        // pending restart is picked up on the first pass after Start.
        if( worker != null )
        {
            base.Wake();
        }
    }

    protected override void OnStart()
    {
    }

    public override bool RunIteration()
    {
        // Reads the active records of rows 0 to SlotLimit - 1 from every bin; the event receives
        // all of them and the checksum only the legacy ones.
        SlotItem[] items = Enumerable.Range( 0,LegacyLicenseService.SlotLimit ).SelectMany( row => fileService.EnumerateActiveRecords( row,0 ) ).ToArray();
        if( restartRequested || Checksum( items.Where( r => r.Bin == Bin.Legacy ).ToArray() ) != checksum )
        {
            // The flag is cleared before the event fires, so one restart request produces one
            // forced notification.
            restartRequested = false;
            logger.LogDebug( "Lease files changed: {Count}", items.Length );
            // The handler runs synchronously on this thread, and SyncLicenses updates the stored
            // checksum before the pass ends.
            FilesChanged?.Invoke( this, new FilesChangedEventArgs( items ) );
        }
        return true;
    }

    protected override void OnStop()
    {
    }

    /// <summary>
    /// Joins one line per record (label, row, column, size, code and tag separated by '|') and
    /// takes Crc32 of the UTF-8 bytes; the result depends on record order, so the same records in
    /// another order give another checksum.
    /// </summary>
    private static uint Checksum( SlotItem[] items )
    {
        string text = string.Join( "\n", items.Select( r => $"{r.Label}|{r.Row}|{r.Column}|{r.Size}|{r.Code}|{r.Tag}" ) );
        return new Crc32().ComputeChecksum( System.Text.Encoding.UTF8.GetBytes( text ) );
    }
}
