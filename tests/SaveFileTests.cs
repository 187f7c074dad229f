#pragma warning disable SYSLIB0011
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveFileTests
{
    // The C stand-in reads the native environment, which Environment.SetEnvironmentVariable leaves alone on Unix.
    [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] static extern int unsetenv(string name);

    [Fact]
    public void EveryChangeIsSavedAndReadBackAndResetStartsAfresh()
    {
        Play.UseSave();
        PlayerData data = PlayerData.SharedInstance;
        // The result goes in the second mission's third difficulty slot, apart from the difficulty
        // chosen below.
        data.missionsData[1] = new MissionData { difficultiesData = new[] { null, null, new DifficultyData { stars = 2, bestTime = 75f } } };
        data.SetMusicVolume(0f);
        data.OnDifficultyChange(Difficulty.Hard);

        // Dropping the shared instance makes the next read load from the file, so every value
        // checked has made the round trip.
        PlayerData.SharedInstance = null;
        data = PlayerData.SharedInstance;
        DifficultyData read = data.missionsData[1].difficultiesData[2];
        Assert.Equal((0f, Difficulty.Hard, 2, 75f), (data.musicVolume, data.GetDifficulty(), read.stars, read.bestTime));

        // Reset brings back the default music volume of 1 and clears mission results, and the
        // shared instance shows this without a reload.
        data.Reset();
        Assert.Equal(1f, PlayerData.SharedInstance.musicVolume);
        Assert.Null(PlayerData.SharedInstance.missionsData[1]);
    }

    [Fact]
    public void ASaveHoldingAForeignTypeIsRefused()
    {
        string dir = Play.UseSave();
        using (FileStream file = File.Create(dir + "/PlayerData.gd"))
        {
            // A valid serialized object of a type other than PlayerData.
            new BinaryFormatter().Serialize(file, new List<string> { "x" });
        }
        // Reading it gives defaults instead of failing, and the file then holds a PlayerData, so
        // the refused save was replaced.
        Assert.Equal(1f, PlayerData.SharedInstance.musicVolume);
        using (FileStream file = File.OpenRead(dir + "/PlayerData.gd"))
        {
            Assert.IsType<PlayerData>(new BinaryFormatter().Deserialize(file));
        }
    }

    [Fact]
    public void TheIOSSaveFillsAnUnloadedPlayerDataAndUnknownIdsAreIgnored()
    {
        Play.UseSave();
        string json = Directory.CreateTempSubdirectory("ios").FullName + "/PlayerData.json";
        // The ch3 key alone marks that challenge completed; ch99 matches no challenge and must be
        // ignored.
        File.WriteAllText(json, "{\"Difficulty\":\"RedWedding\",\"Map2\":{\"Hard\":{\"Stars\":2,\"BestTime\":81.5}}," +
            "\"ch3\":{},\"ch99\":{},\"Settings\":{\"BackgroundMusicVolume\":0,\"EffectsVolume\":0.5}}");
        string before = Environment.GetEnvironmentVariable("IOS_PLAYER_DATA_JSON");
        setenv("IOS_PLAYER_DATA_JSON", json, 1);
        try
        {
            IOSDataImporter.FillExistingPlayerData();
            PlayerData data = PlayerData.SharedInstance;
            DifficultyData[] map2 = data.GetMissionData(DataManager.SharedInstance.GetMission("Map2")).difficultiesData;
            // The Hard result lands in slot 1, and slot 0 stays null.
            Assert.Equal((Difficulty.RedWedding, null, 2, 81.5f), (data.GetDifficulty(), map2[0], map2[1].stars, map2[1].bestTime));
            Assert.Equal((true, false, 0f, 0.5f), (data.CompletedChallenge("ch3"), data.CompletedChallenge("ch1"), data.musicVolume, data.effectsVolume));

            data.OnDifficultyChange(Difficulty.Normal);
            // A second import, made once PlayerData is loaded, must leave the chosen Normal
            // difficulty alone.
            IOSDataImporter.FillExistingPlayerData();
            Assert.Equal(Difficulty.Normal, PlayerData.SharedInstance.GetDifficulty());
        }
        finally { _ = before == null ? unsetenv("IOS_PLAYER_DATA_JSON") : setenv("IOS_PLAYER_DATA_JSON", before, 1); }
    }

    [Fact]
    public void TheSpriteIsLoadedFromThePackageAtItsImageSizeWithPointFiltering()
    {
        string zip = Directory.CreateTempSubdirectory("package").FullName + "/game.apk";
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        using (Stream entry = archive.CreateEntry("assets/Clouds.png").Open())
        {
            entry.Write(Png(24, 12));
        }
        string before = Environment.GetEnvironmentVariable("GAME_PACKAGE");
        Environment.SetEnvironmentVariable("GAME_PACKAGE", zip);
        try
        {
            GameObject prefab = (GameObject)Resources.Load("CloudsSprite");
            prefab.AddComponent<SpriteTextureLoader>().imageName = "Clouds.png";
            UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // One frame lets the loader read the image from the package and set the sprite.
            Engine.Frame();
            Sprite sprite = Engine.Components<SpriteTextureLoader>().Single().GetComponent<SpriteRenderer>().sprite;
            // A 24 × 12 pixel image gives bounds of 24 × 12, so the sprite has one pixel per unit.
            Assert.Equal(new Vector3(24f, 12f, 0f), sprite.bounds.size);
            Assert.Equal(FilterMode.Point, sprite.texture.filterMode);
        }
        finally { Environment.SetEnvironmentVariable("GAME_PACKAGE", before); }
    }

    /// <summary>A transparent RGBA PNG: each row is a filter byte and 4 bytes a pixel, all 0.</summary>
    private static byte[] Png(int width, int height)
    {
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
        {
            // A 24 × 12 image needs (1 + 96) × 12 = 1164 zero bytes.
            zlib.Write(new byte[(1 + width * 4) * height]);
        }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // IHDR holds the width and height, big-endian, followed by five format bytes.
        Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
        // The using block has already closed the zlib stream, which flushed its last block;
        // ToArray still works on the closed MemoryStream.
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        // This is the CRC-32 that PNG requires over the type and data: it starts from all ones,
        // works one bit at a time and inverts at the end.
        uint crc = ~0u;
        foreach (byte b in typed)
        {
            crc ^= b;
            // (uint)-(int)(crc & 1) is all ones when the low bit is set and zero otherwise, so the
            // constant is applied only then.
            for (int k = 0; k < 8; k++) { crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
        }
        // The length counts the data only, not the type or the CRC.
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)~crc));
    }

    /// <summary>
    /// Most significant byte first; each cast keeps the low eight bits, so 24 gives 0, 0, 0, 24.
    /// </summary>
    static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
}
