/*
 * Tests a networked avatar by spawning two copies of one prefab under the same net id: one as the
 * server's copy and one as the owning client's local copy. Commands called on the owner land on
 * the server copy, and running frames carries state back. Other tests call OnSerialize and
 * OnDeserialize directly to check the delta layout, the full state and the half-unit move
 * threshold.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class UnetTests
{
    /// <summary>
    /// xUnit runs the constructor again for each test, so every test gets a fresh park and a fresh
    /// pair of copies.
    /// </summary>
    CG_MultiplayerCharacter server, owner;

    /// <summary>A remote player's avatar: its copy on the host (the server) and on its own client.</summary>
    public UnetTests()
    {
        Park.Load();
        // Setting all three flags lets one process act as both server and local client.
        NetworkServer.active = NetworkServer.localClientActive = NetworkClient.active = true;
        GameObject prefab = Scenes.Avatar(typeof(CG_MultiplayerCharacter), typeof(NetworkIdentity), typeof(NetworkAnimator));
        server = Copy(prefab, true, false);
        owner = Copy(prefab, false, true);
    }

    static CG_MultiplayerCharacter Copy(GameObject prefab, bool server, bool local)
    {
        GameObject copy = Object.Instantiate(prefab);
        copy.SetActive(true);
        // Both copies share net id 7, and the two flags passed in choose the server side or the
        // local-player side.
        copy.GetComponent<NetworkIdentity>().Spawn(7, server, true, local);
        return copy.GetComponent<CG_MultiplayerCharacter>();
    }

    [Fact]
    public void CommandsReachTheServerAndDeltasReachEveryCopy()
    {
        // The server copy already has the default name, but the owner only receives it after
        // frames run.
        Assert.Equal("Boy", server.CharacterName);
        owner.SpawnSlide();
        owner.SpawnCart();
        Assert.Equal("Boat_1", server.SlideName);
        Assert.Equal("Cart_1", server.CartName);

        PlayerLoop.RunFrame(2);
        Assert.Equal("Boy", owner.CharacterName);
        foreach (CG_MultiplayerCharacter copy in new[] { server, owner })
        {
            Assert.True(Park.Entry(copy, "Boy").activeSelf && !Park.Entry(copy, "Girl").activeSelf);
            Assert.True(Park.Entry(copy, "Boat_1").activeSelf && Park.Entry(copy, "Cart_1").activeSelf);
        }
        // The owner's own boat renderer is hidden, while the server copy still draws it.
        Assert.False(Park.Entry(owner, "Boat_1").GetComponent<Renderer>().enabled);
        Assert.True(Park.Entry(server, "Boat_1").GetComponent<Renderer>().enabled);

        Park.Player.Tr.position = new Vector3(3, 1, 2);
        Park.Player.Tr.eulerAngles = new Vector3(0, 90, 0);
        PlayerLoop.RunFrame(2);
        // The owner follows the local player's transform, and two frames carry the new position
        // and 90° yaw to the server copy.
        Assert.Equal(new Vector3(3, 1, 2), server.LatestPos);
        Assert.Equal(new Vector3(3, 1, 2), server.transform.position);
        Assert.Equal(90, server.transform.eulerAngles.y, 3);

        owner.CallCmdTeleport(new Vector3(9, 0, 9));
        Assert.Equal(new Vector3(9, 0, 9), server.transform.position);
    }

    [Fact]
    public void AMoveOfHalfAUnitOrLessSendsNoPosition()
    {
        PlayerLoop.RunFrame();
        Vector3 start = server.LatestPos;
        Park.Player.Tr.position += new Vector3(0.5f, 0, 0);
        PlayerLoop.RunFrame();
        // A move of exactly 0.5 is not sent. The next 0.1 makes 0.6 from the last sent position,
        // so that one is sent.
        Assert.Equal(start, server.LatestPos);

        Park.Player.Tr.position += new Vector3(0.1f, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(Park.Player.Tr.position, server.LatestPos);
    }

    [Fact]
    public void ADeltaWritesTheMaskOnceThenOnlyTheDirtyFieldsInBitOrder()
    {
        PlayerLoop.RunFrame();
        server.NetworkLatestPos = new Vector3(1, 2, 3);
        server.NetworkCharacterName = "Girl";
        NetworkWriter writer = new NetworkWriter();
        Assert.True(server.OnSerialize(writer, false));

        NetworkReader reader = new NetworkReader(writer.ToArray());
        // Mask 9 sets bits 1 and 8, so the name and then the position are written in bit order.
        // The total is 1 + 2 + 4 + 12 = 19 bytes: the packed mask, the string's length and bytes,
        // and three floats.
        Assert.Equal(9u, reader.ReadPackedUInt32());
        Assert.Equal("Girl", reader.ReadString());
        Assert.Equal(new Vector3(1, 2, 3), reader.ReadVector3());
        Assert.Equal(1 + 2 + 4 + 12, writer.ToArray().Length);

        owner.OnDeserialize(new NetworkReader(writer.ToArray()), false);
        Assert.Equal("Girl", owner.CharacterName);
        Assert.Equal(new Vector3(1, 2, 3), owner.LatestPos);

        server.ClearAllDirtyBits();
        writer = new NetworkWriter();
        Assert.False(server.OnSerialize(writer, false));
        // With nothing dirty, OnSerialize returns false and writes only a zero mask.
        Assert.Equal(new byte[] { 0 }, writer.ToArray());
    }

    [Fact]
    public void TheFullStateCarriesAllFiveFieldsWithoutHooks()
    {
        owner.SpawnSlide();
        owner.SpawnCart();
        server.NetworkLatestRot = new Vector3(0, 45, 0);
        NetworkWriter writer = new NetworkWriter();
        Assert.True(server.OnSerialize(writer, true));
        Debug.Lines.Clear();

        // The initial state writes every field, and reading it as initial sets them without hooks,
        // so the cleared log stays empty.
        owner.OnDeserialize(new NetworkReader(writer.ToArray()), true);

        Assert.Equal(new[] { "Boy", "Boat_1", "Cart_1" }, new[] { owner.CharacterName, owner.SlideName, owner.CartName });
        Assert.Equal(server.LatestPos, owner.LatestPos);
        Assert.Equal(new Vector3(0, 45, 0), owner.LatestRot);
        Assert.Empty(Debug.Lines);
    }

    [Fact]
    public void ACommandWhereNoServerIsActiveOnlyLogsItsError()
    {
        // With no active server, the command only logs its error and the server copy's slide name
        // stays empty. The flag is restored before the asserts.
        NetworkServer.active = false;
        owner.CallCmdSetSlideName("Boat_2");
        NetworkServer.active = true;

        Assert.Contains("Error: Command CmdSetSlideName called on client.", Debug.Lines);
        Assert.Equal("", server.SlideName);
    }
}
