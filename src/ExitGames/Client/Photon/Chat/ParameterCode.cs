#define UNITY

namespace ExitGames.Client.Photon.Chat { 
    /// <summary>Codes for parameters that may be used in operations, events, etc.</summary>
    /// <remarks>These codes are shared global constants in Photon. PUN itself does not use all of them.</remarks>
    public class ParameterCode
    {
        /// <summary>AppId is the parameter-code for establishing a connection for a specific Application. This parameter is needed only in the Photon Cloud.</summary>
        public const byte ApplicationId = 224;

        /// <summary>You can get a secret for a token-generation service from Photon.</summary>
        public const byte Secret = 221;

        public const byte AppVersion = 220;

        public const byte ClientAuthenticationType = 217;

        public const byte ClientAuthenticationParams = 216;

        /// <summary>Optional info if the server trusts this client and if it says these credentials are valid.</summary>
        public const byte ClientAuthenticationData = 214;

        public const byte Region = 210;

        #region relevant for Photon Instance
        public const byte Address = 230;
        #endregion

        #region relevant for Master Server

        #region relevant for Master List Request, Game List Request on Game Server
        public const byte UserId = 225;
        #endregion
        #endregion

    }
}
