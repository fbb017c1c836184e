/*
 * Builds one app-wide dependency container in a static constructor, which runs once, before the
 * Container field is first used. It maps each service interface to its implementation as a
 * singleton. It supplies one shared HttpClient with a 30-second timeout. It also registers, as a
 * collection, every IJsApiEvent implementation found in that interface's assembly.
 */
using System.Net.Http;
using System.Reflection;
using Evsavik.Implementations;
using Evsavik.Interfaces;
using Evsavik.JsApi.Events;
using Evsavik.JsApi.EventHandler;
using SimpleInjector;
using System;

namespace Evsavik.Helpers
{
    /// <summary>
    ///     https://simpleinjector.readthedocs.io/en/latest/
    /// </summary>
    public static class SimpleInjector
    {
        /// <summary>
        /// Public and writable, so assigning a new container after startup drops every registration
        /// made below.
        /// </summary>
        public static Container Container;

        static SimpleInjector()
        {
            Container = new Container();
            //Register your types, for instance:
            Container.Register<IAuthenticationService, AuthenticationService>(Lifestyle.Singleton);
            Container.Register<ISecureStorageService, SecureStorageService>(Lifestyle.Singleton);
            Container.Register<IAppCenterService, AppCenterService>(Lifestyle.Singleton);
            Container.Register<IOidcService, OidcService>(Lifestyle.Singleton);
            Container.Register<IEnvironmentService, EnvironmentService>(Lifestyle.Singleton);
            Container.Register<IPreferenceService, PreferenceService>(Lifestyle.Singleton);

            Container.Register<IJsApiEventHandler, JsApiEventHandler>(Lifestyle.Singleton);

            Container.Register<IMessagingService, MessagingService>(Lifestyle.Singleton);
            Container.Register<IConnectivityService, ConnectivityService>(Lifestyle.Singleton);
            Container.Register<IXamarinService, XamarinService>(Lifestyle.Singleton);
            // The delegate builds the client once, and with Lifestyle.Singleton every resolve of
            // HttpClient returns that same instance.
            Container.Register(() => new HttpClient
            {
                Timeout = new TimeSpan(0, 0, 0, 30)
            }, Lifestyle.Singleton);

            // Only the assembly that defines IJsApiEvent is scanned, so implementations in other
            // assemblies are not picked up.
            Assembly[] assemblies = new[] { typeof(IJsApiEvent).Assembly };
            Container.Collection.Register(typeof(IJsApiEvent), assemblies);
        }
    }
}
