using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ProtoBuf.Grpc.Server;
using MessagePipe;

namespace Networking.Protocols.Grpc.Server
{
    public class Startup
    {
        /// <summary>
        /// Captured in the constructor because ConfigureServices receives no environment parameter.
        /// </summary>
        protected readonly IHostEnvironment _hostEnvironment;

        public Startup(IHostEnvironment hostEnvironment)
        {
            _hostEnvironment = hostEnvironment;
        }

        /// <summary>
        /// Services
        /// </summary>
        /// <param name="services"></param>
        public virtual void ConfigureServices(IServiceCollection services)
        {
            services.AddApplicationInsightsTelemetry();

            // Add services to the container.
            services.AddHealthChecks();
            services.AddSingleton<ClientsMap>();

            // Detailed errors send exception messages to clients, so they are limited to the
            // development environment.
            services.AddCodeFirstGrpc(options => options.EnableDetailedErrors = _hostEnvironment.IsDevelopment());

            // A singleton service instance means one NetworkChannel is shared by every call, so
            // its state must tolerate concurrent requests.
            services.AddSingleton<NetworkChannel>();

            services.AddMessagePipe();

        }



        /// <summary>
        /// Configure
        /// </summary>
        /// <param name="app"></param>
        /// <param name="env"></param>
        public virtual void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {

            // Configure the HTTP request pipeline.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseRouting();
            // Sits after UseRouting and before the endpoints so gRPC-Web framing is translated for
            // every mapped gRPC service; DefaultEnabled means each service accepts gRPC-Web
            // without opting in per endpoint.
            app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });

            /*
             *  UseRouting should be before UseAuthentication
             *  UseAuthorization should follow UseAuthentication
             *  UseEndpoints should come last
             */

            // Authentication
            ConfigureAuth(app);

            // Endpoints
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapHealthChecks("/health");
                endpoints.MapGrpcService<NetworkChannel>();
            });
        }


        /// <summary>
        /// Configure auth
        /// </summary>
        /// <param name="app"></param>
        protected virtual void ConfigureAuth(IApplicationBuilder app)
        {

        }

    }
}
