/*
 * Reads and writes per-server connection records and one proxy configuration through a single
 * static settings store keyed by MitaLorServiceSettings values. Load builds a MelletraConnection
 * from one server's section, first giving the server name the https prefix. GetAll and
 * GetDefaultConnection both go through Load, so a server that fails to load is skipped or gives
 * null. Save writes each field under connection.Server and then writes the proxy, which has no
 * per-server section, so every connection shares it. The default connection is kept only as a name
 * and is resolved through Load on each call.
 */
using SellaLor;
using Melletra.DotNetCore.Connections.Settings;
using Melletra.DotNetCore.Connections.Auth;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Melletra.DotNetCore.Connections.Account
{
    public class MelletraAccount
    {
        public const string RoleAdmin = "admin";
        public const string RolePrivileged = "privileged";
        public const string RoleEditor = "editor";
        public const string RoleParticipant = "participant";

        /// <summary>
        /// Every method reads and writes through this one shared instance, so all connections and
        /// the proxy live in the same store.
        /// </summary>
        private static readonly SettingsBase<MitaLorServiceSettings> settings = new RegistrySettingsImpl<MitaLorServiceSettings>();

        private static readonly string https = "https://";

        public static string GetDefaultConnectionName()
        {
            // The stored value is a name that GetDefaultConnection hands to Load as a server.
            return settings.get<string>(MitaLorServiceSettings.DefaultConnectionName);
        }

        /// <summary>
        /// Gets the connection of the currently selected domain from the registry.
        /// </summary>
        public static MelletraConnection GetDefaultConnection()
        {
            String defaultConnectionDomainString = GetDefaultConnectionName();
            // A null or empty name means no default is set, and Load is not called.
            if (!String.IsNullOrEmpty(defaultConnectionDomainString))
            {
                return Load(defaultConnectionDomainString);
            }
            return null;
        }

        public static void SetDefaultConnection(MelletraConnection connection)
        {
            // A null connection is ignored and leaves the stored default unchanged.
            if (connection != null)
            {
                // Stores the Domain value rather than Server; Load later adds the https prefix if
                // it is missing.
                SetDefaultConnection(connection.Domain);
            }
        }

        public static void SetDefaultConnection(string domain)
        {
            // The string is stored as given, with no check that a matching connection section
            // exists.
            settings.set<string>(MitaLorServiceSettings.DefaultConnectionName, domain);
        }

        /// <summary>
        /// Gets all of the available domains from the registry.
        /// </summary>
        public static List<string> GetAllServers()
        {
            // Each returned section name is treated as a server name by GetAll.
            return settings.getSections(MitaLorServiceSettingsSections.ConnectionSection);
        }

        /// <summary>
        /// Returns all Melletra connections on the system.
        /// </summary>
        public static List<MelletraConnection> GetAll()
        {
            List<MelletraConnection> connections = new List<MelletraConnection>();
            List<String> servers = GetAllServers();
            foreach (String server in servers)
            {
                MelletraConnection connection = Load(server);
                // Load gives null for an empty name or on any exception, so those servers are
                // dropped and the list can be shorter than GetAllServers.
                if (connection != null)
                {
                    connections.Add(connection);
                }
            }
            return connections;
        }

        /// <summary>
        /// Determines if the specified connection server is set up for Melletra (does not guarantee credentials are valid).
        /// </summary>
        /// <returns><c>true</c> if exists the specified connection; otherwise, <c>false</c>.</returns>
        /// <param name="server">Server.</param>
        public static bool Exists(String server)
        {
            if (String.IsNullOrEmpty(server))
            {
                return false;
            }
            if (!server.StartsWith(https))
            {
                server = String.Format("{0}{1}", https, server);
            }
            // Only the ApiKey entry is tested; the other fields of the section play no part.
            if (settings.exists(MitaLorServiceSettings.ApiKey, server))
            {
                return true;
            }
            return false;
        }

        public static MelletraConnection Load(String server)
        {
            // Any exception from the settings reads, including a bad proxy type, makes Load return
            // null instead of throwing.
            try
            {
                // Make sure server has the "https://" protocol prefix
                if (String.IsNullOrEmpty(server))
                {
                    return null;
                }
                else if (!server.StartsWith(https))
                {
                    server = String.Format("{0}{1}", https, server);
                }

                // Stored values go into the Encrypted* properties as read; nothing is decrypted
                // here. The proxy comes from the shared, sectionless settings.
                MelletraConnection connection = new MelletraConnection()
                {
                    Server = server,
                    EncryptedPassword = settings.get<String>(MitaLorServiceSettings.Password, server),
                    IsSSO = settings.get<Boolean>(MitaLorServiceSettings.IsSSO, server),
                    LastSessionToken = settings.get<String>(MitaLorServiceSettings.LastSessionToken, server),
                    EncryptedUserRole = settings.get<String>(MitaLorServiceSettings.UserRole, server),
                    EncryptedApiKey = settings.get<String>(MitaLorServiceSettings.ApiKey, server),
                    EncryptedUsername = settings.get<String>(MitaLorServiceSettings.Username, server),
                    EncryptedLabsApiKey = settings.get<String>(MitaLorServiceSettings.LabsApiKey, server),
                    IgnoreCertErrors = settings.get<bool>(MitaLorServiceSettings.IgnoreCertErrors, server),
                    EncryptedOAuthToken = settings.get<String>(MitaLorServiceSettings.OAuthToken, server),
                    UseOAuth = settings.get<bool>(MitaLorServiceSettings.UseOAuth, server),
                    EncryptedProducts = settings.get<String>(MitaLorServiceSettings.Products, server),
                    ClientProxy = GetClientProxy()
                };
                // Use either the OAuth token or API key, but not both
                connection.UseApiKey = !connection.UseOAuth;
                // UseApiKey is derived here and not stored: UseOAuth true gives UseApiKey false.
                return connection;
            }
            catch (Exception)
            {
                // Indicates not set up, or error
            }
            // Reached only when an exception was caught above.
            return null;
        }

        public static ClientProxy GetClientProxy()
        {
            // Enum.Parse throws if the stored ProxyType text is not a ProxyType name, which inside
            // Load turns the whole result into null.
            return new ClientProxy()
            {
                Type = (ProxyType)Enum.Parse(typeof(ProxyType), settings.get<string>(MitaLorServiceSettings.ProxyType)),
                Server = settings.get<string>(MitaLorServiceSettings.ProxyServer),
                Port = settings.get<int>(MitaLorServiceSettings.ProxyPort),
                RequiresAuth = settings.get<bool>(MitaLorServiceSettings.ProxyRequiresAuth),
                Domain = settings.get<string>(MitaLorServiceSettings.ProxyDomain),
                Username = settings.get<string>(MitaLorServiceSettings.ProxyUsername),
                Password = settings.get<string>(MitaLorServiceSettings.ProxyPassword)
            };
        }

        public static void Delete(MelletraConnection connection)
        {
            // connection.Server is passed as the section argument for the Connection\{0} pattern;
            // a null connection throws NullReferenceException.
            settings.removeSection(MitaLorServiceSettings.MelletraServer, connection.Server);
        }

        public static void Save(MelletraConnection connection)
        {
            // Keys are written under connection.Server exactly as given, without the https
            // normalization that Load and Exists apply; UseApiKey is not written.
            settings.set<string>(MitaLorServiceSettings.LabsApiKey, connection.EncryptedLabsApiKey, connection.Server);
            settings.set<bool>(MitaLorServiceSettings.IgnoreCertErrors, connection.IgnoreCertErrors, connection.Server);
            settings.set<string>(MitaLorServiceSettings.OAuthToken, connection.EncryptedOAuthToken, connection.Server);
            settings.set<string>(MitaLorServiceSettings.Products, connection.EncryptedProducts, connection.Server);
            settings.set<bool>(MitaLorServiceSettings.UseOAuth, connection.UseOAuth, connection.Server);
            settings.set<string>(MitaLorServiceSettings.Username, connection.EncryptedUsername, connection.Server);
            settings.set<string>(MitaLorServiceSettings.ApiKey, connection.EncryptedApiKey, connection.Server);
            settings.set<string>(MitaLorServiceSettings.Password, connection.EncryptedPassword, connection.Server);
            settings.set<bool>(MitaLorServiceSettings.IsSSO, connection.IsSSO, connection.Server);
            settings.set<string>(MitaLorServiceSettings.LastSessionToken, connection.LastSessionToken, connection.Server);
            settings.set<string>(MitaLorServiceSettings.UserRole, connection.EncryptedUserRole, connection.Server);

            // The proxy has no server section, so this overwrites the proxy seen by every
            // connection.
            Save(connection.ClientProxy);
        }

        public static void Save(ClientProxy proxy)
        {
            // A null proxy only resets the type to None; server, port, domain and credentials keep
            // their earlier stored values.
            if(proxy == null)
            {
                settings.set<string>(MitaLorServiceSettings.ProxyType, ProxyType.None.ToString());
                return;
            }
            settings.set<string>(MitaLorServiceSettings.ProxyType, proxy.Type.ToString());
            // Null strings are stored as String.Empty.
            settings.set<string>(MitaLorServiceSettings.ProxyServer, String.IsNullOrEmpty(proxy.Server) ? String.Empty : proxy.Server);
            // Stored as given, with no range check on the port.
            settings.set<int>(MitaLorServiceSettings.ProxyPort, proxy.Port);
            settings.set<bool>(MitaLorServiceSettings.ProxyRequiresAuth, proxy.RequiresAuth);
            settings.set<string>(MitaLorServiceSettings.ProxyDomain, String.IsNullOrEmpty(proxy.Domain) ? String.Empty : proxy.Domain);
            settings.set<string>(MitaLorServiceSettings.ProxyUsername, String.IsNullOrEmpty(proxy.Username) ? String.Empty : proxy.Username);
            settings.set<string>(MitaLorServiceSettings.ProxyPassword, String.IsNullOrEmpty(proxy.Password) ? String.Empty : proxy.Password);
        }
    }
}
