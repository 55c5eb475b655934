/*
 * Picks the active app store and language at startup, copies the store's server settings into
 * ServerManager, and serves translated strings through static lookups. GameDic.Init chooses Store
 * from Stores and toggles per-store objects. It then resolves a language from saved preferences
 * and the store's region, and calls Init on the chosen GameLang. That call may reload the text
 * tables from a local file, and it rewrites fonts, label texts, alignment and sprite names across
 * loaded UI objects. tr, missionScript and db read from the static Lang, so they return empty
 * strings until Init has assigned it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class GameDic : MonoBehaviour
{
    public List<AppStore> Stores = new List<AppStore>();
    public List<GameLang> Langs = new List<GameLang>(); // multi language dictionary (ex: TR , EN)
    public static GameLang Lang; // static current language object
    /// <summary>
    /// Set by Init from Stores and read afterwards for server settings and the default language.
    /// </summary>
    public static AppStore Store;
    public EnumStores EnumStoreSet;

    public void Init()
    {
        // The loop does not stop at the first match, so if two entries share EnumStoreSet the
        // later one in Stores is used.
        foreach (AppStore _store in Stores)
        {
            if (_store.EnumStore == EnumStoreSet)
            {
                Store = _store;
            }
        }

        ServerManager.ProjectName = Store.ProjectName;
        ServerManager.PortNo = Store.PortNo;
        ServerManager.IPAddress = Store.IpAddress;
        ServerManager.Website = Store.Website;

        // Every store's objects are hidden first and the selected store's are shown afterwards;
        // with this order an object listed under several stores stays active whenever the selected
        // store lists it.
        foreach (AppStore appStore in Stores)
        {
            foreach (GameObject _obj in appStore.ShowOnlyObjects)
            {
                _obj.SetActive(false);
            }
        }

        foreach (GameObject _obj in Store.ShowOnlyObjects)
        {
            _obj.SetActive(true);
        }

        // PlayerPref for Language Support
        string currentLang = PlayerPrefs.GetString("system_lang", "");
        // A non-empty override_lang replaces the saved system_lang, so an explicit choice wins
        // over the stored system value.
        string overrideLang = PlayerPrefs.GetString("override_lang", "");
        EnumLangs defaultLang = Store.DefaultEnumLang;

        if (!string.IsNullOrEmpty(overrideLang))
            currentLang = overrideLang;

        // Only Global stores honor the saved language, which must match an EnumLangs name exactly
        // and have a GameLang in Langs. Example: "EN" with an EN entry present gives EN, while an
        // unknown name or a missing dictionary keeps the store's DefaultEnumLang. Other regions
        // always use the default.
        if (Store.Region == MarketRegion.Global)
        {
            if (Enum.IsDefined(typeof(EnumLangs), currentLang))
            {
                EnumLangs foundLang = (EnumLangs)Enum.Parse(typeof(EnumLangs), currentLang);
                if (DicAvailable(foundLang))
                {
                    defaultLang = foundLang;
                }
            }
        }
        else
            defaultLang = Store.DefaultEnumLang;

        Lang = null;
        // The first GameLang whose EnumLang matches is taken.
        foreach (GameLang _lang in Langs)
        {
            if (_lang.EnumLang == defaultLang)
            {
                Lang = _lang;
                break;
            }
        }

        Lang.Init();
    }

    /// <summary>
    /// Linear scan telling whether Langs holds a dictionary for the given language.
    /// </summary>
    private bool DicAvailable(EnumLangs lang)
    {
        foreach (GameLang _lang in Langs)
        {
            if (_lang.EnumLang == lang)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Looks up a dynamic text by wrapping the enum name in percent signs, so a value named Foo is
    /// looked up as "%Foo%". A missing entry or an empty Value returns that wrapped key, and the
    /// two-character sequence backslash-n in stored text becomes a real line break.
    /// </summary>
    public static string tr(Dic dicEnum)
    {
        if (Lang == null)
            return "";

        string key = string.Format("%{0}%", dicEnum);
        foreach (GameLang.LangText _lt in Lang.DyTexts)
        {
            if (_lt.Name == key)
                return _lt.Value == "" ? key : _lt.Value.Replace("\\n", "\n");
        }

        return key;
    }

    /// <summary>
    /// Same lookup as tr over MissionScripts, keyed by the raw script string, which is also the
    /// fallback result.
    /// </summary>
    public static string missionScript(string script)
    {
        if (Lang == null)
            return "";

        foreach (GameLang.LangText _lt in Lang.MissionScripts)
        {
            if (_lt.Name == script)
                return _lt.Value == "" ? script : _lt.Value.Replace("\\n", "\n");
        }

        return script;
    }

    /// <summary>
    /// Same lookup over DBTexts, with the given string as both key and fallback.
    /// </summary>
    public static string db(string str)
    {
        if (Lang == null)
            return "";

        foreach (GameLang.LangText _lt in Lang.DBTexts)
        {
            if (_lt.Name == str)
                return _lt.Value == "" ? str : _lt.Value.Replace("\\n", "\n");
        }

        return str;
    }
}

/// <summary>
/// Holds one language's text tables, font swaps and mirror list; its Init applies them to the
/// scene's UI.
/// </summary>
public class GameLang : MonoBehaviour
{
    public EnumLangs EnumLang;
    public enum Alignment { LeftToRight, RightToLeft };
    public Alignment LangAlign;
    public GameLang TemplateLang;

    public TextAsset CommonDBInfo;
    public TextAsset DicFile;

    public List<Transform> MirrorObjects = new List<Transform>();
    public List<LangFont> Fonts = new List<LangFont>();

    /// <summary>
    /// Name is the lookup key and Value the translation; a new entry starts with an empty Value,
    /// which the static lookups treat as untranslated and answer with the key.
    /// </summary>
    [Serializable]
    public class LangText
    {
        public string Name;
        public string Value;

        public LangText(string _name)
        {
            Name = _name;
            Value = "";
        }
    }
    [Serializable]
    public class LangFont
    {
        public UIFont SrcFont;
        public UIFont DesFont;
    }   
    [Serializable]
    public class LangTexture
    {
        public Texture SrcTex;
        public Texture DesTex;
    }

    /// <summary>
    /// StTexts replace label texts during Init, DyTexts, DBTexts and MissionScripts feed the static
    /// lookups, and SpNames maps old sprite names to new ones.
    /// </summary>
    public List<LangText> StTexts = new List<LangText>();
    public List<LangText> DyTexts = new List<LangText>();
    public List<LangText> DBTexts = new List<LangText>();
    public List<LangText> SpNames = new List<LangText>();
    public List<LangText> MissionScripts = new List<LangText>();

    public void Init()
    {
        // In LocalDic debug mode the tables come from a per-language file on disk, seeded from
        // DicFile only when missing, so edits to that file survive restarts.
        if (GameManager.Me.DebugMode == DebugMODE.LocalDic)
        {
            string localDicPath = string.Format(CommonDB.LocalDicPath, EnumLang);
            if (!System.IO.File.Exists(localDicPath))
            {
                ZenrilorDebug.Log("Writing Dic File for the first time");
                File.WriteAllText(localDicPath, DicFile.text);
            }

            // The file format is four lines, each a JSON array, in the order St, Dy, DB,
            // MissionScripts. This matches SerializeDicFile. A file with fewer than four lines is
            // ignored silently.
            string[] AllText = File.ReadAllText(localDicPath).Split('\n');
            // Lists are assigned one by one, so a parse failure partway leaves the earlier tables
            // replaced and the later ones as they were; the error is only logged.
            try
            {
                if (AllText.Length >= 4)
                {
                    StTexts = JsonConvert.DeserializeObject<List<LangText>>(AllText[0]);
                    DyTexts = JsonConvert.DeserializeObject<List<LangText>>(AllText[1]);
                    DBTexts = JsonConvert.DeserializeObject<List<LangText>>(AllText[2]);
                    MissionScripts = JsonConvert.DeserializeObject<List<LangText>>(AllText[3]);
                }
            }
            catch (Exception _e)
            {
                Debug.LogError("Dic Init Problem! " + _e.Message);
            }
        }

        // Negating the x scale mirrors each object; a second Init call flips it back.
        foreach (Transform _imageTransform in MirrorObjects)
        {
            _imageTransform.localScale = new Vector3(-_imageTransform.localScale.x, _imageTransform.localScale.y, _imageTransform.localScale.z);
        }

        // FindObjectsOfTypeAll also returns inactive objects, so hidden labels are localized too.
        // The first Fonts entry whose SrcFont name equals the label's bitmap font name supplies
        // the new font.
        foreach (UILabel _label in Resources.FindObjectsOfTypeAll(typeof(UILabel)))
        {
            foreach (LangFont _lf in Fonts)
            {
                if (_label.bitmapFont != null && _label.bitmapFont.name == _lf.SrcFont.name)
                {
                    _label.bitmapFont = _lf.DesFont;
                    break;
                }
            }

            // Label text may carry a marker after '$', as in "%Title%$Right"; element 1 picks
            // alignment according to LangAlign, and element 0 is the key checked against StTexts.
            string[] _labelText = _label.text.Split('$');

            if (_labelText.Length >= 2 && !string.IsNullOrEmpty(_labelText[1]))
                switch (_labelText[1])
                {
                    case "Right":
                        if (LangAlign == Alignment.LeftToRight)
                            _label.alignment = NGUIText.Alignment.Left;
                        else if (LangAlign == Alignment.RightToLeft)
                            _label.alignment = NGUIText.Alignment.Right;
                        break;
                    case "Left":
                        if (LangAlign == Alignment.LeftToRight)
                            _label.alignment = NGUIText.Alignment.Right;
                        else if (LangAlign == Alignment.RightToLeft)
                            _label.alignment = NGUIText.Alignment.Left;
                        break;
                }

            // Only keys wrapped in percent signs are replaced; afterwards the text no longer has
            // that form, so a later pass leaves it alone unless the translation is itself wrapped.
            if (_labelText[0].StartsWith("%") && _labelText[0].EndsWith("%"))
            {
                foreach (LangText _lt in StTexts)
                {
                    if (_lt.Name == _labelText[0])
                    {
                        _label.text = _lt.Value.Replace("\\n", "\n");
                        break;
                    }
                }
            }
        }

        foreach (UISprite _sprite in Resources.FindObjectsOfTypeAll(typeof(UISprite)))
        {
            foreach (LangText _lt in SpNames)
            {
                if (_lt.Name == _sprite.spriteName)
                {
                    _sprite.spriteName = _lt.Value;
                    break;
                }
            }
        }

        // Every SpNames entry is tried on all four button states without stopping, so mappings
        // chain: with A to B followed by B to C, a normalSprite of A ends as C.
        foreach (UIButton _button in Resources.FindObjectsOfTypeAll(typeof(UIButton)))
        {
            foreach (LangText _lt in SpNames)
            {
                if (_lt.Name == _button.normalSprite)
                    _button.normalSprite = _lt.Value;

                if (_lt.Name == _button.hoverSprite)
                    _button.hoverSprite = _lt.Value;

                if (_lt.Name == _button.pressedSprite)
                    _button.pressedSprite = _lt.Value;

                if (_lt.Name == _button.disabledSprite)
                    _button.disabledSprite = _lt.Value;

            }
        }
    }

    /// <summary>
    /// Writes the four tables as one JSON array per line, in the order Init reads them, to a Dic
    /// file named after EnumLang at a path relative to the working directory.
    /// </summary>
    public void SerializeDicFile()
    {
        string AllText = string.Format("{0}\n{1}\n{2}\n{3}", JsonConvert.SerializeObject(StTexts), JsonConvert.SerializeObject(DyTexts), JsonConvert.SerializeObject(DBTexts), JsonConvert.SerializeObject(MissionScripts));

        using (StreamWriter _sw = File.CreateText(string.Format("Assets/Resources/Dic{0}.txt", EnumLang)))
        {
            _sw.Write(AllText);
            _sw.Close();
        }
    }
}
