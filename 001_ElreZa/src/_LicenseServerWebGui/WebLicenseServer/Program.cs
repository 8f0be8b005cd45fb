using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace ElreZa
{
    /// <summary>
    /// Точка входа: создаёт веб-хост сервера лицензий.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => webBuilder.Configure(app => { }));
    }
}
