using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
  /// <summary>
  /// This class represents the Country business entity.
  /// </summary>
  [UniqueKeyId(new string[] { "KeyId" }, null)]
  [ClassTranslation(30532)]
  [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.CountrySynchronizer))]
  public class XConfigCountryBE : ExtendableObject
  {
    /// <summary>
    /// Class constructor, that initializes main class variables.
    /// </summary>
    public XConfigCountryBE() : base()
    {
      // Taken after the base constructor and before any property is set, so values assigned
      // afterwards, including through an object initializer, count as changes.
      this._initialHashCode = ComputeStateHash();
    }

    // Baseline for HasChanges; set once in the constructor.
    int _initialHashCode;
    int _id;
    string _keyId;
    string _shortDescription;
    string _description;
    string _countryBarCodePrefix;

    /// <summary>
    /// Property holding Id.
    /// </summary>
    [DisplayNameLocalized(31638, (string[])null)]
    [ColumnWidth(50d)]
    [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
    public int Id
    {
      get
      {
        return this._id;
      }
      set
      {
        this._id = value;
      }
    }

    /// <summary>
    /// Property holding KeyId
    /// </summary>
    [DisplayNameLocalized(31639, (string[])null)]
    [ColumnWidth(50d)]
    [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
    public string KeyId
    {
      get
      {
        return this._keyId;
      }
      set
      {
        this._keyId = value;
      }
    }

    /// <summary>
    /// Property holding ShortDescription.
    /// </summary>
    [DisplayNameLocalized(31640, (string[])null)]
    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    public string ShortDescription
    {
      get
      {
        return this._shortDescription;
      }
      set
      {
        this._shortDescription = value;
      }
    }

    /// <summary>
    /// Property holding Description.
    /// </summary>
    [DisplayNameLocalized(31641, (string[])null)]
    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [ColumnWidth(150d)]
    public string Description
    {
      get
      {
        return this._description;
      }
      set
      {
        this._description = value;
      }
    }

    /// <summary>
    /// Clones this Country
    /// </summary>
    public XConfigCountryBE Clone()
    {
      // Shallow copy: the clone also carries this instance's _initialHashCode, so its HasChanges
      // compares against the hash taken when the source was constructed, not when it was cloned.
      return (XConfigCountryBE)this.MemberwiseClone();
    }

    /// <summary>
    /// Checks whether this Country has any changes since instancing.
    /// </summary>
    public bool HasChanges()
    {
      // Two different states with equal hashes read as unchanged.
      if (this._initialHashCode != this.ComputeStateHash())
      {
        return true;
      }
      return false;
    }

    private int ComputeStateHash()
    {
      return Hash.OfValues(_id, _keyId, _shortDescription, _description, _countryBarCodePrefix);
    }


  }
}
