using System;
using System.Collections.Generic;
using System.Linq;
using SellaLor;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Utility;
using static Melletra.DotNetCore.Utility.Constants;

namespace Melletra.DotNetCore.Connections.Auth
{
    /// <summary>
    /// This class stores the connection details
    /// </summary>
    public class MelletraConnection : IComparable<MelletraConnection>
    {
        /// <summary>
        /// These backing fields hold encrypted text. Their properties store null as "" so that
        /// reads from them never return null.
        /// </summary>
        private string _encryptedApiKey = null;
        private string _encryptedLabsApiKey = null;
        private string _encryptedUserRole = null;
        private string _encryptedProducts = null;
        private string _encryptedOAuthToken = null;


        /// <summary>
        /// Creates the default connection
        /// </summary>
        public MelletraConnection()
        {
            ClientProxy = new ClientProxy {Type=ProxyType.None};
			IsSSO = false;
        }


        /// <summary>
        /// Creates a new copy of the connection
        /// </summary>
        /// <param name="connection">The connection info to create a copy of</param>
        public MelletraConnection(MelletraConnection connection)
        {
            // The copy gets its own ClientProxy, so changing one connection's proxy leaves the
            // other alone. With no source proxy, its properties keep their defaults rather than
            // the Type None that the default constructor sets.
            ClientProxy = new ClientProxy();
            if (connection.ClientProxy != null)
            {
                ClientProxy.Type = connection.ClientProxy.Type;
                ClientProxy.Domain = connection.ClientProxy.Domain;
                ClientProxy.Password = connection.ClientProxy.Password;
                ClientProxy.Port = connection.ClientProxy.Port;
                ClientProxy.RequiresAuth = connection.ClientProxy.RequiresAuth;
                ClientProxy.Server = connection.ClientProxy.Server;
                ClientProxy.Username = connection.ClientProxy.Username;
            }

            EncryptedApiKey = connection.ApiKey;
            EncryptedPassword = connection.EncryptedPassword;
            EncryptedUsername = connection.EncryptedUsername;
            EncryptedProducts = connection.EncryptedProducts;
            Domain = connection.Domain;
            Server = connection.Server;
            Username = connection.Username;
            Password = connection.Password;
            ApiKey = connection.ApiKey;
            AutoLogin = connection.AutoLogin;
            IgnoreCertErrors = connection.IgnoreCertErrors;
            WaitForIndexing = connection.WaitForIndexing;
            UseApiKey = connection.UseApiKey;
            IsSSO = connection.IsSSO;
            OAuthToken = connection.OAuthToken;
            UseOAuth = connection.UseOAuth;
            // UserRole, LastSessionToken and the Crud ids are not copied, so in the new connection
            // they read as empty or null.
            LabsApiKey = connection.LabsApiKey;

        }


        /// <summary>  
        /// Gets or sets the object used to create the connection
        /// </summary>  
        public ClientProxy ClientProxy { get; set; }

        /// <summary>  
        /// Gets or sets the encrypted username
        /// </summary>  
        public string EncryptedUsername { get; set; }

        /// <summary>  
        /// Gets or sets the encrypted api key
        /// </summary>  
        public string EncryptedApiKey
        {
            get
            {
                return string.IsNullOrEmpty(_encryptedApiKey) ? "" : _encryptedApiKey;
            }
            set
            {
                // Null and empty are both stored as "", so the getter and ApiKey treat a missing
                // key the same way either way.
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedApiKey = "";
                }
                else
                {
                    _encryptedApiKey = value;
                }
            }
        }

        /// <summary>  
        /// Gets or sets the Labs Services Api key
        /// </summary>  
        public string EncryptedLabsApiKey
        {
            get
            {
                return string.IsNullOrEmpty(_encryptedLabsApiKey) ? "" : _encryptedLabsApiKey;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedLabsApiKey = "";
                }
                else
                {
                    _encryptedLabsApiKey = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the encrypted role of the current user. Like the other encrypted values, it
        /// reads as "" rather than null.
        /// </summary>
        public string EncryptedUserRole
        {
            get
            {
                return string.IsNullOrEmpty(_encryptedUserRole) ? "" : _encryptedUserRole;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedUserRole = "";
                }
                else
                {
                    _encryptedUserRole = value;
                }
            }
        }

        /// <summary>  
        /// Gets or sets the encrypted list of products separated by a comma
        /// </summary>  
        public string EncryptedProducts
        {
            get
            {
                return string.IsNullOrEmpty(_encryptedProducts) ? "" : _encryptedProducts;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedProducts = "";
                }
                else
                {
                    _encryptedProducts = value;
                }
            }
        }


        /// <summary>  
        /// Gets or sets the encrypted password
        /// </summary>  
        public string EncryptedPassword { get; set; }


		/// <summary>  
        /// Gets or sets the last session token used to login.  Used for SSO reconnect.
        /// </summary>  
        public string EncryptedLastSessionToken { get; set; }

        /// <summary>
        /// Gets or sets the encrypted OAuth token
        /// </summary>
        public string EncryptedOAuthToken
        {
            get
            {
                return !string.IsNullOrEmpty(_encryptedOAuthToken) ? _encryptedOAuthToken : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _encryptedOAuthToken = "";
                }
                else
                {
                    _encryptedOAuthToken = value;
                }
            }
        }

        /// <summary>  
        /// Gets or sets the domain of the account (the server url without its scheme)
        /// </summary>  
        public string Domain
        {
            get
            {
                if (string.IsNullOrEmpty(Server))
                {
                    return string.Empty;
                }

                if (Server.StartsWith("http://"))
                {
                    return Server.Substring("http://".Length);
                }
                else if (Server.StartsWith("https://"))
                {
                    return Server.Substring("https://".Length);
                }
                else
                {
                    return Server;
                }
            }

            set { Server = $"https://{value}"; }
        }


        /// <summary>  
        /// Gets or sets the server url for the connection
        /// </summary>  
        public string Server { get; set; }

        /// <summary>  
        /// Gets or sets the username
        /// </summary>  
        public string Username
        {
            get { return MelletraCryptography.Decrypt(EncryptedUsername); }
            set { EncryptedUsername = MelletraCryptography.Encrypt(value); }
        }

        /// <summary>  
        /// Gets or sets the password
        /// </summary>  
        public string Password
        {
            get { return MelletraCryptography.Decrypt(EncryptedPassword); }
            set { EncryptedPassword = MelletraCryptography.Encrypt(value); }
        }

        /// <summary>  
        /// Gets or sets the api key
        /// </summary>  
        public string ApiKey
        {
            get
            {
                if (!string.IsNullOrEmpty(EncryptedApiKey))
                {
                    return MelletraCryptography.Decrypt(EncryptedApiKey);
                }
                return "";
            }
            // An empty key is stored as "" without encryption. The getter checks for that and
            // returns "" instead of decrypting.
            set { EncryptedApiKey = string.IsNullOrEmpty(value) ? "" : MelletraCryptography.Encrypt(value); }
        }

        /// <summary>  
        /// Gets or sets the Labs Services api key
        /// </summary>  
        public string LabsApiKey
        {
            get
            {
                return string.IsNullOrEmpty(EncryptedLabsApiKey) ? "" : MelletraCryptography.Decrypt(EncryptedLabsApiKey);
            }
            set { EncryptedLabsApiKey = MelletraCryptography.Encrypt(value); }
        }

        public string OAuthToken
        {
            get
            {
                return string.IsNullOrEmpty(EncryptedOAuthToken) ? "" : MelletraCryptography.Decrypt(EncryptedOAuthToken);
            }
            set { EncryptedOAuthToken = MelletraCryptography.Encrypt(value); }
        }


		/// <summary>  
        /// Gets or sets the last session token
        /// </summary>  
        public string LastSessionToken
        {
            get
            {
                if (!string.IsNullOrEmpty(EncryptedLastSessionToken))
                {
                    return MelletraCryptography.Decrypt(EncryptedLastSessionToken);
                }
                return "";
            }
            set { EncryptedLastSessionToken = MelletraCryptography.Encrypt(value); }
        }

        /// <summary>  
        /// Gets or sets the app id (if any) being used to pull meta data
        /// </summary>  
        public string CrudAppId { get; set; }

        /// <summary>  
        /// Gets or sets the doc id (if any) being used to pull meta data
        /// </summary>  
        public string CrudDocId { get; set; }

        /// <summary>  
        /// Gets or sets the resource id (if any) being used to pull meta data
        /// </summary>  
        public string CrudResourceId { get; set; }

        /// <summary>
        /// Gets or sets the role of the current user
        /// </summary>
        public string UserRole
        {
            get
            {
                if (!string.IsNullOrEmpty(EncryptedUserRole))
                {
                    return MelletraCryptography.Decrypt(EncryptedUserRole);
                }
                return "";
            }
            set { EncryptedUserRole = MelletraCryptography.Encrypt(value); }
        }

        /// <summary>
        /// Gets or sets the logged in users comma separated product list
        /// </summary>
        public string Products
        {
            get
            {
                if (!string.IsNullOrEmpty(EncryptedProducts))
                {
                    return MelletraCryptography.Decrypt(EncryptedProducts);
                }
                return "";
            }
            set { EncryptedProducts = MelletraCryptography.Encrypt(value); }
        }

        /// <summary>
        /// Gets or sets the products as Product values, in stored order.
        /// </summary>
        public List<Product> ProductList
        {
            get
            {
                List<Product> listProducts = new List<Product>(4);

                if (string.IsNullOrEmpty(Products))
                {
                    return listProducts;
                }

                string[] products = Products.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries);
                if (products != null && products.Length > 0)
                {
                    foreach (var item in products)
                    {
                        Product value;
                        // Entries that fail to parse are skipped without error. Parsing is
                        // case-sensitive and also accepts numeric strings, so "2" yields the value
                        // 2 even if Product defines no member for it.
                        if (!string.IsNullOrEmpty(item) && Enum.TryParse(item, out value))
                        {
                            listProducts.Add(value);
                        }
                    }
                }

                return listProducts;
            }
            set
            {
                // Null or an empty list clears the stored products.
                if (value == null || value.Count <= 0)
                {
                    Products = "";
                }
                else
                {
                    // The current Domain is written first. For example, Domain "host" with [A, B]
                    // stores "host,A,B". The getter drops that first entry unless it parses as a
                    // Product, so set Domain before this.
                    Products = $"{Domain},{string.Join(",", value)}";
                }
            }
        }


        /// <summary>  
        /// This value is true if the connection is set to auto login
        /// </summary>  
        public bool AutoLogin { get; set; }

        /// <summary>  
        /// This value is true if the connection should ignore SSL connection validation
        /// </summary>  
        public bool IgnoreCertErrors { get; set; }

        /// <summary>  
        /// This value is true if the connection should wait on indexing
        /// </summary>  
        public bool WaitForIndexing { get; set; }

        /// <summary>  
        /// This value is true if the connection should use api key
        /// </summary>  
        public bool UseApiKey { get; set; }

        /// <summary>
        /// This value is true if the connection should use OAuth.
        /// </summary>
        public bool UseOAuth { get; set; }

		/// <summary>  
        /// This value is true if the this connection should use SSO
        /// </summary>  
        public bool IsSSO { get; set; }


        /// <summary>
        /// This value is true if the domain is set and, when the api key is used, the api key is set
        /// </summary>
        public bool Valid
        {
            get
            {
                // must have the server
                if(string.IsNullOrEmpty(Domain))
                    return false;

                // an api key is only required when it is used
                if (!UseApiKey)
                    return true;

                // OAuth, SSO and username and password settings play no part in validity.
                return !string.IsNullOrEmpty(ApiKey);
            }
        }



        /// <summary>
        /// Performs a compare on the Domain
        /// </summary>
        /// <param name="obj">The connection object to compare to</param>
        /// <returns>Less than zero if this value is less than obj's, zero if it is the same, or greater than zero if greater than obj's</returns>
        public int CompareTo(MelletraConnection obj)
        {
            // A null connection sorts before any other.
            if (obj == null)
            {
                return 1;
            }

            // Only Domain is compared, culture-sensitive and case-sensitive. Connections that
            // differ elsewhere compare as 0 while Equals still reports them unequal.
            return string.Compare(Domain, obj.Domain);
        }


        /// <summary>
        /// Called only after Equals(object) has ruled out null and other types. Username, ApiKey
        /// and the tokens are compared decrypted; the password is compared in encrypted form.
        /// ClientProxy, products, role, Labs key and Crud ids take no part.
        /// </summary>
        protected bool Equals(MelletraConnection other)
        {
            return string.Equals(EncryptedPassword, other.EncryptedPassword) && string.Equals(Server, other.Server)
                   && string.Equals(Username, other.Username) && string.Equals(ApiKey, other.ApiKey)
                   && AutoLogin.Equals(other.AutoLogin) && IgnoreCertErrors.Equals(other.IgnoreCertErrors)
                   && WaitForIndexing.Equals(other.WaitForIndexing) && UseApiKey.Equals(other.UseApiKey)
				   && IsSSO.Equals(other.IsSSO) && string.Equals(LastSessionToken, other.LastSessionToken)
                   && string.Equals(OAuthToken, other.OAuthToken) && UseOAuth.Equals(other.UseOAuth);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This requires an exact type match, so an instance of a derived class never equals a
            // base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MelletraConnection)obj);
        }

        public override int GetHashCode()
        {
            // Hashes a subset of the fields Equals compares, which keeps equal connections hashing
            // alike; a field added here must also be compared in Equals. The hash changes when
            // these properties change, so don't change a connection while it is a key in a hash
            // set or dictionary.
            return HashCodeHelper.CombineHashCodes(new object[]
            {
                EncryptedPassword,
                Server,
                Username,
                ApiKey,
                AutoLogin,
                IgnoreCertErrors,
                WaitForIndexing,
                UseApiKey,
                IsSSO,
                UseOAuth
            });
        }

        public override string ToString()
        {
            return $"         {Server}";
        }
    }
}
