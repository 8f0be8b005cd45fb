using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using PellaRix;

public class LegacyLicenseService : eu, IDisposable
{
    public const int SlotLimit = 5;


    private readonly ILicenseLegacyServerConfigurationEffective serverConfiguration = null;
    private readonly gd lockProvider = null;
    private readonly ConfigCommitter licenseModel = null;
    private readonly LicenseSyncWorker server = null;
    private readonly LicenseFileWatcher resourceService = null;
    private readonly LicenseLegacyWriter expiryService = null;
    private readonly LicenseFileManager2 fileService = null;
    private readonly SlotStore dataService = null;
    private ServerContextBase catalog = null;


    public LegacyLicenseService( ILicenseLegacyServerConfigurationEffective configuration, gd locks, ConfigCommitter committer, ILogger<LicenseServerLogCategory> logger, LicenseSyncWorker syncWorker, LicenseFileWatcher fileWatcher, LicenseLegacyWriter legacyWriter, LicenseFileManager2 fileManager, SlotStore slotStore )
    {
        serverConfiguration = configuration;
        lockProvider = locks;
        licenseModel = committer;
        yr = logger;
        server = syncWorker;
        this.resourceService = fileWatcher;
        this.expiryService = legacyWriter;
        this.fileService = fileManager;
        this.dataService = slotStore;
    }

    public ILicenseLegacyServerConfigurationEffective ServerConfiguration => serverConfiguration;
    public gd LockProvider => lockProvider;
    public ConfigCommitter LicenseModel => licenseModel;
    public ILogger Logger => yr;
    public LicenseSyncWorker Server => server;
    public LicenseFileWatcher ResourceService => resourceService;
    public LicenseLegacyWriter ExpiryService => expiryService;
    public LicenseFileManager2 FileService => fileService;
    public SlotStore DataService => dataService;
    public ServerContextBase Catalog { get => catalog; protected set => catalog = value; }


    public virtual void Start( IServerContract contract, ServerContextBase context )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000100), new Object[] { ((ILicenseCarrier)context).dv(false, false) });
        Catalog = context;

        Server.SetLicense( context );
        Server.FilesChanged += this.SyncLicenses;

        if ( ServerConfiguration.IsLegacyServerEnabled )
        {
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000110), Array.Empty< Object >() );
            Catalog.m += this.OnLicenseRequested;
            Catalog.r += this.OnLicenseReturned;
            Catalog.af += this.OnLicenseChanged;
            Catalog.ag += this.OnLicenseReleased;
            Catalog.ah += this.OnServerEvent;

            LoadLicenses();
            SaveLicenses();

            ResourceService.Handle( contract );
        }
        else
        {
            DisableLegacyServer();
        }

        EnsureLicenseFiles();
    }

    public virtual void Pause()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000120), Array.Empty<Object>() );
        Server.lr();
        ResourceService.lr();
    }

    public virtual void Resume()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000130), Array.Empty< Object >() );
        Server.lt();
        ResourceService.lt();
    }

    public virtual void Shutdown()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000310), Array.Empty< Object >() );
        Server.RequestRestart();
        Server.ls();
    }


    protected virtual void OnLicenseRequested( object sender, fs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000140), new Object[] { args.f.GetState( false ) } );

        SlotItem item = new SlotItem
        {
            Label = FileService.GetFilePath( args.f.TotalCount,args.f.AvailableCount ),
            Row = args.f.TotalCount,
            Column = args.f.AvailableCount,
            Bin = Bin.b,
            Code = args.e.o.Name,
            Tag = args.e.o.Edition
        };

        if( FileService.CreateFileStream( item.Label ) is System.IO.FileStream stream )
        {
            item.Stream = stream;
            args.g = true;
            args.h = item;
        }
        else
        {
            args.g = false;
        }

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000150), new Object[] { args.g } );
    }

    protected virtual void OnLicenseReturned( object sender, ft args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000160), new Object[] { args.g } );
        var item = (SlotItem)args.h;
        DataService.Add( item );
    }

    protected virtual void OnLicenseChanged( object sender, fu args )
    {
    }

    protected virtual void OnLicenseReleased( object sender, fv args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000170), new Object[] { args.e.GetState( false ), args.f } );

        SlotItem item = DataService.TakeAt( args.e.TotalCount,args.e.AvailableCount );

        if( item != null )
        {
            item.Stream.Dispose( );
            item.Stream = null;
        }

        FileService.DeleteFileQuickly( item.Label );
    }

    protected virtual void OnServerEvent( object sender, fw args )
    {
    }

    protected void SyncLicenses( object sender, FilesChangedEventArgs args )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000360), Array.Empty< Object >() );

        var licenseItems = args.Files.Where( r => r.Bin == Bin.a ).ToArray();
        var validItems = licenseItems.Where( this.IsWithinSlotRange ).ToArray();

        if( validItems.Length < licenseItems.Length )
        {
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000430), new Object[] { licenseItems.Length, validItems.Length } );
        }

        using var lockHandle = LockProvider.kg();
        Catalog.fc( validItems );
        Server.ComputeChecksum( licenseItems );
    }

    protected void LoadLicenses()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000370), Array.Empty< Object >() );

        foreach( ILicenseSession session in Catalog.bk.SelectMany( s => s ).Where( s => s.Mode == LicenseMode.Single ) )
        {
            SlotItem item = new SlotItem
            {
                Label = FileService.GetFilePath( session.TotalCount,session.AvailableCount ),
                Row = session.TotalCount,
                Column = session.AvailableCount,
                Bin = Bin.b,
                Code = session.Users.FirstOrDefault()?.ab?.Name,
                Tag = session.Users.FirstOrDefault()?.ab?.Edition
            };

            item.Stream = FileService.CreateFileStream( item.Label );
            DataService.Add( item );
        }
    }

    protected void SaveLicenses()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000380), Array.Empty< Object >() );

        for( int index = 0; index < Catalog.ay.es; ++index )
        {
            foreach( SlotItem item in FileService.EnumerateAllRecords( index,0 ).Where( r => r.Bin == Bin.b ) )
            {
                if( Catalog.bk[index].Any( r => r.AvailableCount == item.Column ) )
                {
                    continue;
                }

                FileService.DeleteFile( item.Label );
            }
        }
    }

    protected void DisableLegacyServer()
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000440), Array.Empty< Object >() );
        ExpiryService.DeleteLicenseFiles( SlotLimit );
        ExpiryService.DetectFileFormat( true );
        FileService.PurgeAll( SlotLimit );
    }

    protected void EnsureLicenseFiles()
    {
        try
        {
            string iniPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),ResourceStrings.GetString(8051) );
            string folderPath = ServerConfiguration.LicenseFilesFolderPath;

            if( !ServerConfiguration.IsLegacyServerEnabled )
            {
                folderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),ResourceStrings.GetString(7948) );
            }

            bool exists = System.IO.File.Exists( iniPath );
            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000760), new Object[] { iniPath,folderPath,exists } );

            IniFileReader.b( iniPath,ResourceStrings.GetString(8150),ResourceStrings.GetString(8118),folderPath );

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

    public void Dispose()
    {
        Server.Dispose();
    }


    private bool IsWithinSlotRange( SlotItem item ) => ArrayBitExtensions.IsWithinLimit( Catalog.ay, item.Row, item.Column );
}

public class HttpStatusException : Exception
{
    private System.Net.HttpStatusCode statusCode;


    public HttpStatusException( string message, System.Net.HttpStatusCode statusCode ) : base( message )
    {
        this.StatusCode = statusCode;
    }

    public HttpStatusException( string message, LicenseErrorKind errorKind ) : base( message )
    {
        this.StatusCode = errorKind == default( LicenseErrorKind ) ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.InternalServerError;
    }

    public System.Net.HttpStatusCode StatusCode { get => statusCode; private set => statusCode = value; }
}

public partial class ApiRequestProcessor
{
    protected Dictionary< string,Func< System.Collections.Specialized.NameValueCollection,string,string > > handlers = null;
    private IServerContract configuration = null;


    public ApiRequestProcessor( ILogger<LicenseServerLogCategory> logger )
    {
        yz = logger;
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

    public ILogger Logger => yz;
    public IServerContract Configuration { get => configuration; private set => configuration = value; }


    public void SetConfiguration( IServerContract contract )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000610), Array.Empty< Object >() );
        Configuration = contract;
    }

    public LicenseDocument Process( ServerEnvelope envelope )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000620), Array.Empty< Object >() );

        try
        {
            if( string.IsNullOrEmpty( envelope.Method ) ) throw new HttpStatusException( ResourceStrings.GetString(1354),System.Net.HttpStatusCode.BadRequest );
            if( string.IsNullOrEmpty( envelope.Url ) ) throw new HttpStatusException( ResourceStrings.GetString(1339),System.Net.HttpStatusCode.BadRequest );

            string[] urlParts = envelope.Url.Split( '?' );
            string path = urlParts[0];
            var query = System.Web.HttpUtility.ParseQueryString( urlParts.Length >= 2 ? urlParts[1] : "" );
            string key = envelope.Method.ToLower() + ResourceStrings.GetString(1321) + path.ToLower();

            LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000630), new Object[] { key } );

            if( handlers.TryGetValue( key, out Func< System.Collections.Specialized.NameValueCollection,string,string > handler ) )
            {
                LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000640), Array.Empty< Object >() );
                string requestBody = !string.IsNullOrEmpty( envelope.Payload ) ? System.Text.Encoding.UTF8.GetString( Convert.FromBase64String( envelope.Payload ) ) : null;
                string responseBody = handler( query, requestBody );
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
            LogHelper.LogError( Logger, ex, new Microsoft.Extensions.Logging.EventId(1030000660), Array.Empty< Object >() );
            return new LicenseDocument
            {
                Status = (int)ex.StatusCode
            };
        }
        catch (Exception ex)
        {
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
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.iu(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000690), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteDetailsQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000700), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< ProductRequest >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.iw(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000710), Array.Empty< Object >() );
        return response;
    }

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

        Configuration.ht( true );

        foreach( var group in Configuration.id( true,true,true ) )
        {
            foreach( var resource in group.Items.Where( r => r.ResourceType == resourceType ) )
            {
                bundle.ResourceType = resource.ResourceType;

                foreach( var quota in resource.Quotas )
                {
                    if( includeHidden || !quota.v )
                    {
                        string description = quota.t.FirstOrDefault( r => ProductInfo.IsSameProduct( r.gt,product,true ) )?.gq;

                        LicenseResource4 entry = new LicenseResource4
                        {
                            ResourceType = resourceType,
                            Name = quota.s,
                            Description = description,
                            IsEnabled = quota.u,
                            IsHidden = quota.v,
                            Activations = quota.t.Select( r => new ActivationInfo2( r.gt,r.gv,r.gw,r.gy ) ).ToArray()
                        };

                        resources.Add( entry );
                    }
                }

                bundle.Count = resource.Usage;
                bundle.FeatureIds = resource.Categories;
                bundle.ModuleIds = resource.Ids;
                bundle.ProductIds = resource.Flags;
                bundle.Revision = resource.Version;
                bundle.Policy = resource.Level;
                bundle.MaxSeats = resource.Rank;
                bundle.MaxUsers = resource.Weight;
                bundle.IsTrial = string.Compare( clientName,System.Environment.MachineName,true ) == 0;

                break;
            }
        }

        bundle.Resources = resources.ToArray();
        string response = Newtonsoft.Json.JsonConvert.SerializeObject(bundle);

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000750), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteActivateQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000780), Array.Empty< Object >() );
        JsonModel24 request = Newtonsoft.Json.JsonConvert.DeserializeObject< JsonModel24 >(body);
        LicenseErrorKind result = Configuration.iy(request);

        if( result != default( LicenseErrorKind ) )
        {
            throw new HttpStatusException( ResourceStrings.GetString(13395),result );
        }

        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000790), Array.Empty< Object >() );
        return null;
    }

    protected string ExecuteDeactivateQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000800), Array.Empty< Object >() );
        ClientInfo request = Newtonsoft.Json.JsonConvert.DeserializeObject< ClientInfo >(body);
        LicenseErrorKind result = Configuration.iz(request);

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
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.ja(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000910), Array.Empty< Object >() );
        return response;
    }

    protected string ExecuteHealthQuery( System.Collections.Specialized.NameValueCollection query,string body )
    {
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000920), Array.Empty< Object >() );
        var request = Newtonsoft.Json.JsonConvert.DeserializeObject< LicenseRecord >(body);
        string response = Newtonsoft.Json.JsonConvert.SerializeObject( Configuration.jb(request) );
        LogHelper.Log( Logger, new Microsoft.Extensions.Logging.EventId(1030000930), Array.Empty< Object >() );
        return response;
    }
}
