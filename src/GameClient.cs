/*
* Use for client profile data
*/
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Holds one player's profile in two forms: typed fields, many wrapped in SafeInt, and the
/// MongoClient dictionary that is saved as JSON. UpdateLocalClient copies dictionary to fields,
/// falling back per key to DefaultClient or fixed values. UpdateMongoClient copies fields back, so
/// one must run after the other side changes.
/// </summary>
public class GameClient
{
    //Database Fields Client
    public int client_old_id = -1,avatar_no;
    public string notif_id = "";
    public string name = "";
    public SafeInt xp = new SafeInt(), score = new SafeInt(), wave = new SafeInt(), gold = new SafeInt(),
        mm_score = new SafeInt(), inv_cnt = new SafeInt(), pack_flags = new SafeInt();
    public bool inv_redeem=false;
    public string gift_code = "";
    public SafeInt fighter_id = new SafeInt(), missile_slot_1 = new SafeInt(),
        missile_slot_2 = new SafeInt(), missile_slot_3 = new SafeInt();
    public SafeInt reward_day = new SafeInt(), reward_finish = new SafeInt(), energy_time = new SafeInt();

	/// <summary>
	/// Bit flags for pack_flags: Res is bit 0 and each pack entry has its own higher bit, so
	/// entries combine with bitwise or.
	/// </summary>
	[System.Flags]
	public enum PackFlags
	{
		None			= 0,
		Res				= 1,
		AmmoPck1_Sold	= (1<<1),
		AmmoPck2_Sold	= (1<<2),
		AmmoPck3_Sold	= (1<<3),
		FightrPck1_Sold	= (1<<4),
		FightrPck2_Sold	= (1<<5),
		FightrPck3_Sold	= (1<<6),
	}

	//Database Fields Data
	public ClientMission[] missions_data = new ClientMission[100];
    public ClientFighter[] fighters_data = new ClientFighter[60];
    public ClientMissile[] missiles_data = new ClientMissile[100];

    /// <summary>
    /// Shared template built from CommonDB.DefaultUserRow on the first non-default construction; it
    /// supplies fallback values for missing keys.
    /// </summary>
    public static GameClient DefaultClient = null;

    public Dictionary<string, object> MongoClient;

	/// <summary>
	/// Owned when Level is non-zero; Level 3 serializes as "L3", and an unowned entry serializes as
	/// an empty string.
	/// </summary>
	public class ClientMission : GameClientAsset
	{
        public SafeInt Level = 0;
        public override bool IsOwned()
        {
            if (Level != 0)
            {
                return true;
            }
            return false;
        }
        public override string Serialize()
		{
            if (IsOwned() == false)
            {
                return "";
            }
            return string.Format("L{0}", Level);
		}
		/// <summary>
		/// When the stored text is empty or has no L part, Level takes the default asset's level.
		/// </summary>
		public override void DeSerialize(string strSerial, GameClientAsset defaultAsset)
        {
            var dataParts = strSerial.Split(',');
            if (dataParts.Length == 0) 
                return;
            var defClt = defaultAsset as ClientMission;
			this.Level = IntFindProperty("L", defClt.Level, dataParts);
        }
	}
	public class ClientFighter : GameClientAsset
	{
        public SafeInt Level = 0;
        public override bool IsOwned()
        {
            if (Level != 0)
            {
                return true;
            }
            return false;
        }
        public override string Serialize()
        {
            if (IsOwned() == false)
            {
                return "";
            }
            return string.Format("L{0}", Level);
        }
		public override void DeSerialize(string strSerial, GameClientAsset defaultAsset)
        {
            var dataParts = strSerial.Split(',');
            if (dataParts.Length == 0)
                return;
            var defClt = defaultAsset as ClientFighter;
            this.Level = IntFindProperty("L", defClt.Level, dataParts);
        }
    }

	/// <summary>
	/// Owned when Ammo or Unlocked is non-zero; Ammo 5 with Unlocked 1 serializes as "A5,U1".
	/// </summary>
	public class ClientMissile : GameClientAsset
	{
        public SafeInt Ammo = 0;
        public SafeInt Unlocked = 0;
        public override bool IsOwned()
        {
            if (Unlocked != 0 || Ammo != 0)
            {
                return true;
            }
            return false;
        }
        public override string Serialize()
        {
            if (IsOwned() == false)
            {
                return "";
            }
            return string.Format("A{0},U{1}",Ammo,Unlocked);
        }
		public override void DeSerialize(string strSerial, GameClientAsset defaultAsset)
        {
            var dataParts = strSerial.Split(',');
            if (dataParts.Length == 0)
                return;
            var defClt = defaultAsset as ClientMissile;
            // Each prefix is looked up on its own, so "A5" alone gives Ammo 5 and the default's
            // Unlocked value.
            this.Ammo = IntFindProperty("A", defClt.Ammo, dataParts);
            this.Unlocked = IntFindProperty("U", defClt.Unlocked, dataParts);
        }
    }

	/// <summary>
	/// Puts a fresh asset in every slot so later serialization and deserialization find an object
	/// at each index.
	/// </summary>
	private void OnStart()
	{
        for (var i = 0; i < missions_data.Length; ++i)
		{
			missions_data[i]=new ClientMission();
		}

        for (var i = 0; i < fighters_data.Length; ++i)
		{
			fighters_data[i]=new ClientFighter();
		}

        for (var i = 0; i < missiles_data.Length; ++i)
		{
			missiles_data[i]=new ClientMissile();
		}
	}

    /// <summary>
    /// Cached in _mainId, where "-" means not loaded; while no ClientId key exists, each read
    /// checks PlayerPrefs again and returns "-". The value is stored through Cipher.Encrypt and
    /// read back through Cipher.Decrypt.
    /// </summary>
    public static string MainId // Main userid
    {
        get
        {
            if (_mainId == "-")
            {
                _mainId = PlayerPrefs.HasKey("ClientId") ? Cipher.Decrypt(PlayerPrefs.GetString("ClientId")) : "-";
            }
            return _mainId;
        }
        set
        {
            _mainId = value;
            PlayerPrefs.SetString("ClientId", Cipher.Encrypt(value));
            PlayerPrefs.Save();
        }
    }
    private static string _mainId = "-";

    // For Login UI  
    public static string MainUsername
    {
        get { return PlayerPrefs.HasKey("ClientUN") ? PlayerPrefs.GetString("ClientUN") : "-"; }
        set { PlayerPrefs.SetString("ClientUN", value); PlayerPrefs.Save(); }
    }

    public static int MainNo
    {
        // Gives -1 when no ClientNo key is stored.
        get { return PlayerPrefs.HasKey("ClientNo") ? PlayerPrefs.GetInt("ClientNo") : -1; }
        set { PlayerPrefs.SetInt("ClientNo", value); PlayerPrefs.Save(); }
    }

	
	void SetMongoClient(string key, object value)
    {
		// Exact type checks: SafeInt and SafeFloat are unwrapped to Val so the dictionary holds
		// plain numbers for JSON, and other values are stored as given.
		if(value.GetType() == typeof(SafeInt))
		{
			MongoClient[key] = (value as SafeInt).Val;
			return;
		}
		if(value.GetType() == typeof(SafeFloat))
		{
			MongoClient[key] = (value as SafeFloat).Val;
			return;
		}
        MongoClient[key] = value;
    }
	/// <summary>
	/// The default client is built with isDefaultClient true, which skips the branch below and
	/// keeps CreateDefaultClient from recursing.
	/// </summary>
	public GameClient(bool isDefaultClient=false)
	{
        MongoClient = new Dictionary<string, object>();
		OnStart();
		if(isDefaultClient==false)
		{
			// DefaultClient must exist before UpdateLocalClient reads its fields as fallbacks.
			// MongoClient is still empty here, so every field takes its fallback, and
			// UpdateMongoClient then writes those values into the dictionary.
			if(DefaultClient==null)
			{
				CreateDefaultClient();
			}
			UpdateLocalClient();
			UpdateMongoClient();
		}
	}
    public void UpdateMongoClient()
    {
        SetMongoClient("client_old_id", client_old_id);
        SetMongoClient("notif_id", notif_id);
        SetMongoClient("name", name);
        SetMongoClient("avatar_no", avatar_no);
        SetMongoClient("xp", xp);
        SetMongoClient("score", score);
        SetMongoClient("wave", wave);
        SetMongoClient("gold", gold);
        SetMongoClient("mm_score", mm_score);
        SetMongoClient("inv_cnt", inv_cnt);
        SetMongoClient("pack_flags", pack_flags);
        SetMongoClient("inv_redeem", inv_redeem);
        SetMongoClient("gift_code", gift_code);
        SetMongoClient("fighter_id", fighter_id);
        SetMongoClient("missile_slot_1", missile_slot_1);
        SetMongoClient("missile_slot_2", missile_slot_2);
        SetMongoClient("missile_slot_3", missile_slot_3);
        SetMongoClient("reward_day", reward_day);
        SetMongoClient("reward_finish", reward_finish);
        SetMongoClient("energy_time", energy_time);

        // Asset tables are stored as semicolon-joined strings, not nested objects.
        SetMongoClient("missions_data", SerializeData(missions_data));
        SetMongoClient("fighters_data", SerializeData(fighters_data));
        SetMongoClient("missiles_data", SerializeData(missiles_data));
    }
    public void UpdateLocalClient()
    {
        client_old_id = IntColumn("client_old_id", -1);
        notif_id = StringColumn("notif_id", "");
        // A missing name gets a random one; avatar_no draws from 0 to 4 because Random.Range's int
        // maximum is exclusive.
        name = StringColumn("name", CommonDB.RandomClientName());
		avatar_no = IntColumn("avatar_no", UnityEngine.Random.Range(0, 5));
		xp = IntColumn("xp",DefaultClient.xp);
        score = IntColumn("score", DefaultClient.score);
        wave = IntColumn("wave", 0);
        gold = IntColumn("gold", DefaultClient.gold);
        mm_score = IntColumn("mm_score", 0);
        inv_cnt = IntColumn("inv_cnt", 0);
        pack_flags = IntColumn("pack_flags", 0);
        inv_redeem = BoolColumn("inv_redeem", false);
        gift_code = StringColumn("gift_code", "");
		fighter_id = IntColumn("fighter_id",DefaultClient.fighter_id);
		missile_slot_1 = IntColumn("missile_slot_1",DefaultClient.missile_slot_1);
		missile_slot_2 = IntColumn("missile_slot_2",DefaultClient.missile_slot_2);
		missile_slot_3 = IntColumn("missile_slot_3",DefaultClient.missile_slot_3);
        reward_day = IntColumn("reward_day", 0);
        reward_finish = IntColumn("reward_finish", 0);
        energy_time = IntColumn("energy_time", 0);

		DeserializeData(missions_data,"missions_data",DefaultClient.missions_data);
		DeserializeData(fighters_data,"fighters_data",DefaultClient.fighters_data);
		DeserializeData(missiles_data,"missiles_data",DefaultClient.missiles_data);
    }
    /// <summary>
    /// Reads twelve comma-separated fields from DefaultUserRow in this order: name, score, gold,
    /// xp, three missile slot ids, then ammo for slot 1, slot 2, slot 3, AntiMissile and Support.
    /// int.Parse throws on a non-numeric field, and indexing throws on a shorter row.
    /// </summary>
    static void CreateDefaultClient()
    {
        var i = 0;
        var c = CommonDB.DefaultUserRow.Split(',');
        DefaultClient = new GameClient(true);
        DefaultClient.name = c[i++].Trim();
        DefaultClient.score = int.Parse(c[i++].Trim());
        DefaultClient.gold = int.Parse(c[i++].Trim());
        DefaultClient.xp = int.Parse(c[i++].Trim());
        DefaultClient.missile_slot_1 = int.Parse(c[i++].Trim());
        DefaultClient.missile_slot_2 = int.Parse(c[i++].Trim());
        DefaultClient.missile_slot_3 = int.Parse(c[i++].Trim());
		DefaultClient.fighter_id = 0;
		// Fighter 0 starts at level 1, and each slot's missile plus both special slots are
		// unlocked; the slot ids must be valid indexes into the 100-entry missile table.
		DefaultClient.fighters_data[DefaultClient.fighter_id].Level = 1;
        DefaultClient.missiles_data[DefaultClient.missile_slot_1].Unlocked = 1;
        DefaultClient.missiles_data[DefaultClient.missile_slot_1].Ammo = int.Parse(c[i++].Trim());
        DefaultClient.missiles_data[DefaultClient.missile_slot_2].Unlocked = 1;
        DefaultClient.missiles_data[DefaultClient.missile_slot_2].Ammo = int.Parse(c[i++].Trim());
        DefaultClient.missiles_data[DefaultClient.missile_slot_3].Unlocked = 1;
        DefaultClient.missiles_data[DefaultClient.missile_slot_3].Ammo = int.Parse(c[i++].Trim());
        DefaultClient.missiles_data[(int)SpecialMissileSlot.AntiMissile].Unlocked = 1;
        DefaultClient.missiles_data[(int)SpecialMissileSlot.AntiMissile].Ammo = int.Parse(c[i++].Trim());
        DefaultClient.missiles_data[(int)SpecialMissileSlot.Support].Unlocked = 1;
        DefaultClient.missiles_data[(int)SpecialMissileSlot.Support].Ammo = int.Parse(c[i++].Trim());
    }

    /// <summary>
    /// Only keys already in MongoClient are copied from the save, so unknown keys are dropped and
    /// keys absent from the save keep their current values. With no save yet, the current state is
    /// written first, and the fields are rebuilt from the dictionary in both cases.
    /// </summary>
    public void LoadFromPrefs()
    {
        if (PlayerPrefs.HasKey("ClientData"))
        {
            // Values come back as JSON-typed objects rather than SafeInt; the Column helpers read
            // them through ToString and TryParse.
            var locClt = JsonConvert.DeserializeObject<Dictionary<string, object>>(Cipher.Decrypt(PlayerPrefs.GetString("ClientData")));
            foreach (var key in locClt.Keys)
            {
                if (MongoClient.ContainsKey(key))
                {
                    MongoClient[key] = locClt[key];
                }
            }
        }
        else
            SaveToPrefs();

        UpdateLocalClient();
    }

    /// <summary>
    /// Refreshes the dictionary from the fields first, so the save holds current values. Outside
    /// Release mode, a second copy without Cipher.Encrypt goes under ClientDataDecipher.
    /// </summary>
    public void SaveToPrefs()
    {
		UpdateMongoClient();
		PlayerPrefs.SetString("ClientData",Cipher.Encrypt(JsonConvert.SerializeObject(MongoClient)));
        if ((GameManager.Me != null) && GameManager.Me.DebugMode != DebugMODE.Release)
			PlayerPrefs.SetString("ClientDataDecipher",JsonConvert.SerializeObject(MongoClient));
    }

    /// <summary>
    /// Adds ";" after each entry, owned or not. For three missiles where only index 1 holds Ammo 5
    /// and Unlocked 1, the result is ";A5,U1;;".
    /// </summary>
    static string SerializeData(GameClientAsset[] unitsData)
    {
        var sig = "";
        foreach (var unitData in unitsData)
        {
            sig += unitData.Serialize() + ";";
        }
        return sig;
    }

    /// <summary>
    /// A missing column falls back to the serialized default table. Entry i reads part i of the
    /// split, or "" past the end, so a shorter saved string leaves later entries at their defaults.
    /// </summary>
    void DeserializeData(GameClientAsset[] unitsData, string serName, GameClientAsset[] defUnitsData)
    {
        var sSerUnitsData = StringColumn(serName, SerializeData(defUnitsData));
        var serUnitsData = sSerUnitsData.Split(';');

        for (int i = 0; i < unitsData.Length; ++i)
		{
			var iThSerUnitsData = i<serUnitsData.Length?serUnitsData[i]:"";
            // An empty part also yields defaults, because no prefix is found; fighter 0 with
            // nothing stored takes the default's level 1.
            unitsData[i].DeSerialize(iThSerUnitsData,defUnitsData[i]);
        }
    }
	
    string StringColumn(string column, string defaultValue)
    {
        if (MongoClient.ContainsKey(column))
        {
            return MongoClient[column].ToString();
        }
        return defaultValue;
    }

    /// <summary>
    /// Expects text shaped like "(1, 2, 3)": the parentheses are stripped and the three
    /// comma-separated parts are parsed.
    /// </summary>
    Vector3Int Vector3Column(string column, Vector3Int defaultValue)
    {
        if (MongoClient.ContainsKey(column))
        {
            string[] Vals = MongoClient[column].ToString().Replace("(", "").Replace(")", "").Split(',');
            return new Vector3Int(int.Parse(Vals[0]), int.Parse(Vals[1]), int.Parse(Vals[2]));
        }
        return defaultValue;
    }

    bool BoolColumn(string column, bool defaultValue)
    {
        var vVal = defaultValue;
        // A failed TryParse overwrites vVal, which is why the default is returned explicitly
        // afterwards.
        if (MongoClient.ContainsKey(column) && bool.TryParse(MongoClient[column].ToString(), out vVal))
            return vVal;
        return defaultValue;
    }

    int IntColumn(string column, int defaultValue)
    {
        var vVal = defaultValue;
        // Integers read from JSON arrive as long, so a value outside int range fails TryParse and
        // falls back to the default.
        if (MongoClient.ContainsKey(column) && int.TryParse(MongoClient[column].ToString(), out vVal))
            return vVal;
        return defaultValue;
    }
    float FloatColumn(string column, float defaultValue)
    {
        var vVal = defaultValue;
        if (MongoClient.ContainsKey(column) && float.TryParse(MongoClient[column].ToString(), out vVal))
            return vVal;
        return defaultValue;
    }
	
	/// <summary>
	/// Splits a non-negative number into six base-36 digits, most significant first, and mixes them
	/// with fixed offsets modulo 36; a seventh character is a weighted checksum of the first six.
	/// For 0 the codes are 2, 5, 20, 16, 8, 15, and the checksum is 153 mod 36 = 9, giving
	/// "25kg8f9". Negative input returns "-".
	/// </summary>
	public static string ClientNoToInvID(int id)
	{
        if (id < 0)
            return "-";
        int[] s36 = new int[6];
        var vBase = 36;/*0..9 & a..z*/
        int n = id;
        for (var i = 0; i < s36.Length; i++)
        {
            var p = PowerInt(vBase, s36.Length - i - 1);
            s36[i] = n / p;
            n = n % p;
        }
        var invID = new int[s36.Length + 1];
        invID[0] = (s36[5] + 2) % vBase;
        invID[1] = (s36[4] + 5) % vBase;
        invID[2] = (s36[4] * 7 + s36[3] + 20) % vBase;
        invID[3] = (s36[3] * 2 + s36[1] + s36[4] * 7 + 16) % vBase; ;
        invID[4] = (s36[4] + s36[3] + s36[2] + 8) % vBase;
        invID[5] = (s36[0] + s36[3] + s36[4] * 2 + 51) % vBase;
        invID[6] = (invID[5] + invID[0] + 4 * invID[1] + invID[2] + 3 * invID[3] + 6 * invID[4]) % vBase;
        var sInvID = "";
        for (var i = 0; i < invID.Length; i++)
        {
            sInvID += CodeToChar(invID[i]);
        }
        return sInvID;
	}
	
	/// <summary>
	/// Lowercases the input and returns -1 unless it has seven characters and a matching checksum.
	/// Each digit is then recovered by undoing the offsets in dependency order: digit 4, then 3,
	/// then 1, 2 and 0.
	/// </summary>
	public static int InvID2ClientNo(string invCode)
	{
        invCode = invCode.ToLower();
        int[] s36 = new int[6];
        var vBase = 36;
        int p, vNo;
        var invID = new int[s36.Length + 1];
        if (invCode.Length != s36.Length + 1)
            return -1;
        for (int i = 0; i < invCode.Length; i++)
            invID[i] = CharToCode(invCode[i]);
        if (invID[6] != (invID[5] + invID[0] + 4 * invID[1] + invID[2] + 3 * invID[3] + 6 * invID[4]) % vBase)
            return -1;
        // C#'s % keeps the dividend's sign, so these can be negative; the loop below adds 36 and
        // reduces again to bring each digit into 0..35.
        s36[5] = (invID[0] - 2) % vBase;
        s36[4] = (invID[1] - 5) % vBase;
        s36[3] = (invID[2] - s36[4] * 7 - 20) % vBase;
        s36[1] = (invID[3] - s36[3] * 2 - s36[4] * 7 - 16) % vBase;
        s36[2] = (invID[4] - s36[4] - s36[3] - 8) % vBase;
        s36[0] = (invID[5] - s36[3] - s36[4] * 2 - 51) % vBase;
        for (int i = 0; i < s36.Length; i++)
            s36[i] = (s36[i] + vBase) % vBase;
        vNo = 0;
        for (int i = 0; i < s36.Length; i++)
        {
            p = PowerInt(vBase, s36.Length - i - 1);
            vNo += s36[i] * p;
        }
        return vNo;
    }
	
    /// <summary>
    /// Integer power by repeated multiplication; p of 0 or less gives 1.
    /// </summary>
    public static int PowerInt(int a, int p)
    {
        var r = 1;
        for (int i = 0; i < p; i += 1)
            r *= a;
        return r;
    }
    /// <summary>
    /// Maps 0..9 to '0'..'9' by adding 48, and 10..35 to 'a'..'z' by adding 87, so 10 gives 97,
    /// 'a'.
    /// </summary>
    static string CodeToChar(int code)
    {
        byte ch = 0;
        if (code < 10)
            ch = (byte)(code + 48);
        else
            ch = (byte)(code + 87);
        return System.Text.ASCIIEncoding.ASCII.GetString(new byte[]{ ch },0, 1);
    }
    /// <summary>
    /// Treats any character at or below '9' as a digit and everything else as a letter offset by
    /// 87.
    /// </summary>
    static int CharToCode(char ch)
    {
        int n=ch;
        if(n <= 57)
            n-=48;
        else
            n-=87;
        return n;
    }
}

/// <summary>
/// One entry of an asset table: subclasses decide ownership and their own comma-separated
/// prefix-plus-value text, and the FindProperty helpers read one property back by prefix, with a
/// fallback.
/// </summary>
public abstract class GameClientAsset
{
    public abstract bool IsOwned();
    public abstract string Serialize();
    public abstract void DeSerialize(string strSerial, GameClientAsset defaultAsset);
    public string StrFindProperty(string propName, string defaultValue, string[] dataPairs)
    {
        foreach (var i in dataPairs)
        {
            // The first part that starts with the prefix wins and the prefix is cut off, so "A12"
            // with prefix "A" gives "12".
            if (i.StartsWith(propName))// properties_name
            {
                return i.Substring(propName.Length);
            }
        }
        return defaultValue;
    }
    public int IntFindProperty(string propName, int defaultValue, string[] dataPairs)
    {
        // Unlike the Column helpers, int.Parse throws when the found text is not a number.
        var sVal = StrFindProperty(propName, null, dataPairs);
        if (sVal != null)
            return int.Parse(sVal);
        return defaultValue;
    }
    public float FloatFindProperty(string propName, float defaultValue, string[] dataPairs)
    {
        var sVal = StrFindProperty(propName, null, dataPairs);
        if (sVal != null)
            return float.Parse(sVal);
        return defaultValue;
    }
    public bool BoolFindProperty(string propName, bool defaultValue, string[] dataPairs)
    {
        var sVal = StrFindProperty(propName, null, dataPairs);
        if (sVal != null)
            return bool.Parse(sVal);
        return defaultValue;
    }
}
