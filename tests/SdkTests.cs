/*
 * Tests the SDK directly, without the scene: settings serialization, file import and export in
 * code page 1252, encrypted settings import, DropdownInfo bounds, clone and equality rules of
 * parameters, steps and submodules, the LorreNix Debug log format, and the P5MP actuator frames.
 * Each SDK test builds its own objects or temporary files. Encrypt mirrors the decryption so that
 * ImportEncryptedClass can be fed a file it accepts. The platform tests share one static P5MP
 * manager with fixed dimensions and compare float actuator values through the tolerant Near
 * comparer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LorreNix.Debugger;
using LorreNix.MotionPlatformPackage.Prosimu_P5MP;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The SDK's library calls and the LorreNix Debug formatting.</summary>
public class SdkTests
{
    /// <summary>
    /// Code page 1252 writes each accented letter as one byte, the encoding the export test finds
    /// in ExportClass's files and the one Encrypt feeds to AES.
    /// </summary>
    static readonly Encoding cp1252 = Encoding.GetEncoding(1252);

    /// <summary>
    /// A new GUID-named folder for each call keeps parallel or repeated runs from sharing files;
    /// the folder is left in place afterwards.
    /// </summary>
    static string TempFile(string name)
    {
        string folder = Path.Combine(Path.GetTempPath(), "balance-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, name);
    }

    /// <summary>
    /// The English name is always "Sequence", so a round trip can be checked on the English entry
    /// separately from the French key.
    /// </summary>
    static AParameter Param(string french, object content)
    {
        return new AParameter(new Dictionary<string, string> { { "French", french }, { "English", "Sequence" } }, content);
    }

    [Fact]
    public void SettingsHoldingParametersRoundTripThroughJsonAndMalformedJsonGivesNull()
    {
        var settings = new CommunicationSettings("CTSIB", "P1");
        var parameters = settings.Settings.SessionParametersManager.ParameterManager;
        parameters.AddParameter("Taille", Param("Taille", "170"));
        parameters.AddParameter("Durée", Param("Durée", new SliderInfo(5f, 30f, 20f, true)));
        parameters.AddParameter("Essais", Param("Essais", new DropdownInfo(2, new List<string> { "1", "2", "3" })));
        // The settings are serialized by one manager and read back by another, so nothing survives
        // through shared state.
        string json = CommunicationManager.CreateInstance(settings).SerializeInputSettings(null);

        var manager = CommunicationManager.CreateInstance();
        CommunicationSettings back = manager.DeserializeInputSettings(json);
        // Deserializing stores the very object it returns as the manager's InputSettings.
        Assert.Same(back, manager.InputSettings);
        Assert.Equal("CTSIB", back.SelectedModule);
        Assert.Equal("P1", back.SelectedPatient);
        var got = back.Settings.SessionParametersManager.ParameterManager.Parameters;
        // The Id survives JSON, which keeps the read-back parameter equal to the original.
        Assert.Equal(parameters.Parameters["Taille"].Id, got["Taille"].Id);
        Assert.Equal("Sequence", got["Durée"].Name["English"]);
        Assert.Equal("170", got["Taille"].Content);
        // Structured contents come back as JObject, read the way CommunicationManagerHandler reads them.
        SliderInfo slider = ((JObject)got["Durée"].Content).ToObject<SliderInfo>();
        // Boxing into object arrays compares the three floats and the bool in one assertion.
        Assert.Equal(new object[] { 5f, 30f, 20f, true }, new object[] { slider.BeginValue, slider.EndValue, slider.DefaultValue, slider.MovePlain });
        DropdownInfo dropdown = ((JObject)got["Essais"].Content).ToObject<DropdownInfo>();
        Assert.Equal(2, dropdown.IndexSelected);
        Assert.Equal(new[] { "1", "2", "3" }, dropdown.Options);

        // A truncated object gives null instead of throwing, for output and input alike.
        Assert.Null(manager.DeserializeOutputSettings("{\"SelectedModule\": "));
        Assert.Null(manager.DeserializeInputSettings("{\"SelectedModule\": "));
        // The failed parse also clears the InputSettings left by the earlier good one.
        Assert.Null(manager.InputSettings);
    }

    [Fact]
    public void ExportAndImportClassUseCodePage1252AndMalformedFilesGiveNull()
    {
        string path = TempFile("Input.json");
        var settings = new CommunicationSettings("Séquence");
        CommunicationManager.ExportClass(path, settings);

        // é is the single byte 0xE9 in code page 1252 (UTF-8 would write C3 A9).
        byte[] bytes = File.ReadAllBytes(path);
        Assert.Contains((byte)0xE9, bytes);
        // No 0xC3 anywhere also rules out UTF-8 for every other character in the file.
        Assert.DoesNotContain((byte)0xC3, bytes);
        var back = (CommunicationSettings)CommunicationManager.ImportClass(path, typeof(CommunicationSettings));
        Assert.Equal("Séquence", back.SelectedModule);

        // An array opened and never closed, so the JSON is malformed even though the bytes read
        // fine.
        File.WriteAllText(path, "{\"SelectedModule\": [", cp1252);
        Assert.Null(CommunicationManager.ImportClass(path, typeof(CommunicationSettings)));
    }

    /// <summary>Encrypts as I2.Loc.Language.Decrypt reads: AES, key then IV from PBKDF2 over a 13 zero-byte salt, base64.</summary>
    static string Encrypt(string plain, string password)
    {
        // Key and IV are drawn in that order from one PBKDF2 stream: 32 bytes for AES-256, then 16
        // for the block-sized IV; swapping the reads would give different bytes and the decryption
        // would fail.
        using (Aes aes = Aes.Create())
        {
            var pdb = new Rfc2898DeriveBytes(password, new byte[13]);
            aes.Key = pdb.GetBytes(32);
            aes.IV = pdb.GetBytes(16);
            byte[] data = cp1252.GetBytes(plain);
            // The encryptor is disposed after its single TransformFinalBlock call, which also adds
            // the padding.
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }

    [Fact]
    public void ImportEncryptedClassDecryptsWithLanguageDecrypt()
    {
        // The Key constant of CommunicationManager.ImportEncryptedClass.
        const string key = "<DECRYPTION_KEY>";
        string path = TempFile("Settings.json");
        // É is a single 1252 byte, so the round trip also checks that decryption decodes with the
        // same code page.
        File.WriteAllText(path, Encrypt("{\"SelectedModule\":\"Équilibre\",\"SelectedPatient\":\"P2\"}", key));
        var back = (CommunicationSettings)CommunicationManager.ImportEncryptedClass(path, typeof(CommunicationSettings));
        Assert.Equal("Équilibre", back.SelectedModule);
        Assert.Equal("P2", back.SelectedPatient);

        // Encrypted correctly but truncated: the decryption succeeds and the JSON parse fails,
        // which must still give null.
        File.WriteAllText(path, Encrypt("{\"SelectedModule\":", key));
        Assert.Null(CommunicationManager.ImportEncryptedClass(path, typeof(CommunicationSettings)));
    }

    [Fact]
    public void DropdownInfoKeepsItsIndexWithinItsOptions()
    {
        var options = new List<string> { "a", "b" };
        // With no options, empty or null, the index is -1 whatever was asked.
        Assert.Equal(-1, new DropdownInfo(0, new List<string>()).IndexSelected);
        Assert.Equal(-1, new DropdownInfo(1, null).IndexSelected);
        // An index outside the options, 2 of two or -1, falls back to 0.
        Assert.Equal(0, new DropdownInfo(2, options).IndexSelected);
        Assert.Equal(0, new DropdownInfo(-1, options).IndexSelected);
        var info = new DropdownInfo(1, options);
        Assert.Equal(1, info.IndexSelected);
        options.Add("c");
        // The options were copied at construction, so adding "c" to the caller's list does not
        // reach them.
        Assert.Equal(new[] { "a", "b" }, info.Options);
        info.IndexSelected = 5;
        // Setting IndexSelected to 5 is not checked on assignment, but Clone applies the bounds
        // again and gives 0.
        Assert.Equal(0, info.Clone().IndexSelected);
    }

    [Fact]
    public void ClonesKeepTheIdAndAreDeepCopiesAreNew()
    {
        AParameter p = Param("Séquence", "x");
        AParameter pc = p.Clone();
        // A clone is equal through both == and Equals and keeps the Id, while its Name dictionary
        // is a separate copy.
        Assert.True(pc == p && pc.Equals(p) && pc.Id == p.Id);
        pc.Name["French"] = "Essai";
        Assert.Equal("Séquence", p.Name["French"]);
        var pNew = new AParameter(p);
        // The copy constructor gives a new Id, so the copy is not equal to its source.
        Assert.True(pNew != p && pNew.Id != p.Id);
        // Comparing with null on either side gives false without throwing.
        Assert.True(p != null && !(p == null) && (AParameter)null == null && !(null == p));

        var step = new AStep();
        step.ParameterManager.AddParameter("a", p);
        AStep sc = step.Clone();
        Assert.True(sc == step && sc.Id == step.Id);
        // The cloned step holds an equal parameter that is a separate object: renaming it and
        // adding "b" leave the original step with its one unchanged parameter.
        Assert.Equal(p, sc.ParameterManager.Parameters["a"]);
        sc.ParameterManager.Parameters["a"].Name["French"] = "Essai";
        sc.ParameterManager.AddParameter("b", Param("b", null));
        Assert.Equal("Séquence", p.Name["French"]);
        Assert.Single(step.ParameterManager.Parameters);
        Assert.True(new AStep(step) != step && !(step == null) && !(null == step));

        // The submodule is built on the step's ParameterManager; its clone's AddParameter must not
        // reach the original's.
        var sub = new ASubmodule("Posture", step.ParameterManager);
        ASubmodule subc = sub.Clone();
        Assert.True(subc == sub && subc.Id == sub.Id);
        subc.Name = "Autre";
        subc.AddParameter("b", Param("b", null));
        Assert.Equal("Posture", sub.Name);
        Assert.Single(sub.ParameterManager.Parameters);
        Assert.True(new ASubmodule(sub) != sub && sub != null && !(null == sub));
    }

    [Fact]
    public void EqualParametersStepsAndSubmodulesAreFoundInHashedCollections()
    {
        // A clone whose other fields then differ is still equal, so it must hash alike.
        AParameter p = Param("Séquence", "x");
        AParameter pc = p.Clone();
        pc.Name = new Dictionary<string, string>();
        pc.Content = 3;
        pc.Visibility = false;
        pc.Suffix = " %";
        // HashSet checks the hash before Equals, so the hash must ignore every field that equality
        // ignores: Name, Content, Visibility and Suffix here.
        Assert.Contains(pc, new HashSet<AParameter> { p });

        var step = new AStep();
        // The indexer throws KeyNotFoundException if the clone hashes differently from the stored
        // step.
        Assert.Equal(1, new Dictionary<AStep, int> { { step, 1 } }[step.Clone()]);

        var sub = new ASubmodule("Posture");
        ASubmodule subc = sub.Clone();
        subc.Name = "Autre";
        Assert.Contains(subc, new HashSet<ASubmodule> { sub });
    }

    [Fact]
    public void LorreNixDebugFormatsTagCallerAndMessage()
    {
        var logged = new List<string>();
        // The handler is removed in finally so that a failing call cannot leave it attached for
        // later tests.
        UnityEngine.Application.LogCallback capture = (text, stack, type) => logged.Add(text);
        UnityEngine.Application.logMessageReceived += capture;
        try
        {
            Debug.Log("ready", "Player", DebugType.START);
            Debug.Log("plain");
            Debug.LogError("fail", "Port", DebugType.PLATFORM);
            Debug.LogError("lost");
        }
        finally
        {
            UnityEngine.Application.logMessageReceived -= capture;
        }
        // A tagged message gets the tag in bold in its type's colour, then "caller : message"; an
        // error wraps the caller and message in red; an untagged Log passes the text through
        // unchanged.
        Assert.Equal(new[]
        {
            "<color=#665a3f><b>[START]</b></color> Player : ready",
            "plain",
            "<color=#ffa500><b>[PLATFORM]</b></color> <color=#ff0000>Port : fail</color>",
            "<color=#ff0000>lost</color>",
        }, logged);
    }
}

/// <summary>The bytes P5MP is sent for a pitch/roll/heave, and Distance.</summary>
public class PlatformFrameTests
{
    // Platform 1.41 x 0.90 m, 0.10 m actuators at 95 %: mid-travel 0.05 m, usable 0.0025..0.0975 m.
    static readonly Prosimu_P5MP_CommunicationManager p5mp = new Prosimu_P5MP_CommunicationManager(1.41f, 0.90f, 0.10f, 0.95f);

    /// <summary>
    /// BitConverter gives "AA-02"; spaces make frames readable as written in the comments.
    /// </summary>
    static string Hex(byte[] bytes) { return BitConverter.ToString(bytes).Replace("-", " "); }

    [Fact]
    public void PitchRollAndHeaveBecomeActuatorFramesWithTheirCrc()
    {
        // The input is the hex text of the ASCII digits 1 to 9, the usual check string, whose
        // CRC-16/XMODEM is 31C3.
        Assert.Equal("31C3", Prosimu_P5MP_CommunicationManager.Get_CRC_16_CCITT_XMODEM("313233343536373839"));

        // Level: every actuator at half stroke; 0.5 * 65535 = 32767.5 rounds to even, 32768 = 0x8000.
        float[] level = p5mp.GetVerrinValues(0f, 0f, 0f);
        // The frames below are AA 02, the four actuators as big-endian 16-bit values, the CRC of
        // those ten bytes high byte first, then 55 00.
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f }, level);
        // CRC-16/XMODEM (poly 0x1021, init 0) of AA 02 80 00 80 00 80 00 80 00, bit by bit: 609E.
        Assert.Equal("AA 02 80 00 80 00 80 00 80 00 60 9E 55 00", Hex(new Prosimu_P5MP_LogicalValues(level).ToByteArray()));

        // Half roll: the angle is half of atan(0.095 / 0.9); tan(a/2) = r / (1 + sqrt(1 + r^2)) with
        // sqrt(0.9^2 + 0.095^2) = 0.905 gives 0.095 / 1.805 = 1/19, so the sides move 0.45/19 m:
        // (0.05 +- 0.45/19) / 0.1 = 14/19 or 5/19 (width signs + - - +), i.e. 48289 = BCA1 and 17246 = 435E.
        float[] roll = p5mp.GetVerrinValues(0f, 0.5f, 0f);
        // 14/19 and 5/19 are not exact in float, so Near compares within 1e-5.
        Assert.Equal(new[] { 14f / 19, 5f / 19, 5f / 19, 14f / 19 }, roll, new Near());
        // CRC of AA 02 BC A1 43 5E 43 5E BC A1: 6855.
        Assert.Equal("AA 02 BC A1 43 5E 43 5E BC A1 68 55 55 00", Hex(new Prosimu_P5MP_LogicalValues(roll).ToByteArray()));

        // Full pitch: tan = 0.095 / 1.41, so the ends move 0.705 * 0.095 / 1.41 = 0.0475 m to the
        // stroke limits (length signs - - + +): 0.025 and 0.975.
        Assert.Equal(new[] { 0.025f, 0.025f, 0.975f, 0.975f }, p5mp.GetVerrinValues(1f, 0f, 0f), new Near());
        // Heave 0.2 raises all four by 0.2 * 0.05 m: 0.06 / 0.1 = 0.6.
        Assert.Equal(new[] { 0.6f, 0.6f, 0.6f, 0.6f }, p5mp.GetVerrinValues(0f, 0f, 0.2f), new Near());
    }

    [Fact]
    public void DistanceGivesTheAbsoluteDifferences()
    {
        var a = new Prosimu_P5MP_LogicalValues { logicalValue = new[] { 1000, 30000, 500, 0 } };
        var b = new Prosimu_P5MP_LogicalValues { logicalValue = new[] { 30000, 1000, 500, 65535 } };
        // Element by element |a - b|: |1000 - 30000| = 29000, |500 - 500| = 0 and |0 - 65535| =
        // 65535.
        Assert.Equal(new[] { 29000, 29000, 0, 65535 }, Prosimu_P5MP_LogicalValues.Distance(a, b).logicalValue);
        // One argument: the absolute values of a difference, not scaled as 0..1 values.
        Assert.Equal(new[] { 29000, 29000, 0, 65535 }, Prosimu_P5MP_LogicalValues.Distance(a - b).logicalValue);
    }

    /// <summary>
    /// Only Equals decides here; the constant hash puts every float in one bucket, which keeps
    /// close values from being split by their hashes.
    /// </summary>
    class Near : IEqualityComparer<float>
    {
        public bool Equals(float x, float y) { return Math.Abs(x - y) < 1e-5f; }
        public int GetHashCode(float f) { return 0; }
    }
}
