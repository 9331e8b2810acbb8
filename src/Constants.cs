/*
 * Collects fixed settings for the build: a region enum with the chosen region, store product
 * identifiers, version strings, console prefixes and platform communication values, all read as
 * class-level constants.
 */
using UnityEngine;

public class Constants
{
    /// <summary>
    /// NONE is 0, so the enum's default value means no region.
    /// </summary>
    public enum ESonyRegion : int
    {
        NONE = 0,
        SIEA = 1,
        SIEE = 2,
        SIEJ = 3
    }

    // Choose Region here
    public const ESonyRegion SonyRegion = ESonyRegion.NONE;

    public const string ProductId = "-CATNECRO01XXXXUT";
    public const string ProductLabelToBuy = "CATNECRO01XXFULL";

    public const string ProductIdToBuy = "-CATNECRO01XXFULL";

    const string MasterVersionMajor = "01";
    /// <summary>
    /// Built by concatenation at compile time, so MasterVersion is "01." and AppVersion is "01.00".
    /// </summary>
    public const string MasterVersion = MasterVersionMajor + "."; //"." = Prefix for minor version
    public const string AppVersion = MasterVersionMajor + ".00";

    //console product ids
    const string SIEA = "UP2815-";
    const string SIEE = "EP2678-";
    const string SIEJ = "JP2857-";
    
    public static readonly byte[] NpCommsPassphraseBytes = new byte[]{ 0x00 };

    public static readonly byte[] NpCommsSigBytes = new byte[]{ 0x00 };

    public const string SmallServiceId = null;
    public const string FullServiceId = null;
    
    public const string MasterVersionMinor = null;
    public const string CommId = "NPWR_COMM_ID_PLACEHOLDER";
    public const string NpCommsPassphrase  = "NP_COMMS_PASSPHRASE_PLACEHOLDER";
    public const string NpCommsSig         = "NP_COMMS_SIG_PLACEHOLDER";
}
