/*
 * Runs the whole game through Program.Main, with a script of typed lines on standard input, then
 * checks either the captured standard output or the components on the fighters it finds by tag.
 * Most tests begin the script with Pick, so the fight scene is loaded before the steps under test.
 * The helpers read whatever the last Play left in the static engine, so each assertion checks only
 * the Play just before it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Plays through the start as a player types, and checks what the game's own code computed.
// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Four lines that open fighter select, pick Caramel first (player 1) and Snowball next (player
    /// 2), then start the fight; the expected lines below show p1 as Caramel and p2 as Snowball.
    /// </summary>
    const string Pick = "click Start\nclick Caramel\nclick Snowball\nclick Fight\n";

    /// <summary>
    /// Console is redirected before Main runs, so Main reads the script line by line. Everything
    /// written through Console, including Debug.Log and the exceptions the engine logs, ends up in
    /// the returned string. Console stays redirected afterwards.
    /// </summary>
    static string Play(string lines)
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(lines));
        Program.Main();
        return output.ToString();
    }

    static string Repeat(string line, int times) => string.Concat(Enumerable.Repeat(line + "\n", times));
    /// <summary>
    /// Looks up Player1 or Player2 among the active objects; if no such object is active,
    /// FindWithTag gives null and the call throws NullReferenceException.
    /// </summary>
    static T Get<T>(int player) where T : class => GameObject.FindWithTag("Player" + player).GetComponent<T>();
    /// <summary>
    /// Picks the last printed line that starts with the player prefix and a space, such as "p2 ";
    /// Enumerable.Last throws InvalidOperationException if no such line was printed.
    /// </summary>
    static string Last(string output, string player) => output.Split('\n').Last(line => line.StartsWith(player + " "));

    [Fact]
    public void StartButtonLoadsFighterSelect()
    {
        Assert.Contains("scene FighterSelect", Play("click Start\nwait 0"));
    }

    [Fact]
    public void FirstPickIsPlayerOnesNextPlayerTwos()
    {
        Play("click Start\nclick Snowball\nclick Caramel");
        PlayerManager manager = GameObject.FindWithTag("PlayerManager").GetComponent<PlayerManager>();
        Assert.Equal(("Snowball", "Caramel"), (manager.p1Stats, manager.p2Stats));
    }

    [Fact]
    public void FightStartsOnlyWithBothPicksAndLoadsEachOnesStats()
    {
        Assert.Contains("scene FighterSelect", Play("click Start\nclick Caramel\nclick Fight\nwait 0"));
        string output = Play(Pick + "wait 0");
        Assert.Contains("p1 Caramel (-1.00, 0.50) 100.0%", output);
        Assert.Contains("p2 Snowball (1.00, 0.50) 100.0%", output);
        Assert.Equal(2, Get<llamaCombat>(2).playerIndex);
        Assert.Equal(6f, Get<PlayerMovement>(2).moveSpeed, 3);
    }

    [Fact]
    public void MoveAtMoveSpeedAndTurnToTheStick()
    {
        Assert.Contains("p2 Snowball (-2.00, 0.50)", Play(Pick + "p2 OnMove -1\nwait 0.48"));
        Play(Pick + "p2 OnMove 1");
        Assert.True(Get<Transform>(2).right.x > 0.99f);
        Assert.Equal(1f, Get<Animator>(2).parameters["speed"]);
    }

    [Fact]
    public void JumpOnlyFromTheGroundAndReleaseCutsItShort()
    {
        float Height(string lines)
        {
            Play(Pick + lines);
            return Get<Transform>(1).position.y;
        }
        float full = Height("p1 OnJump press\nwait 0.2");
        Assert.True(full > 1.5f);
        Assert.True(Height("p1 OnJump press\np1 OnJump release\nwait 0.18") < full - 0.5f);
        // The second press comes while the fighter is in the air, so the height must match the
        // single-press jump: that press is ignored.
        Assert.Equal(full, Height("p1 OnJump press\nwait 0.18\np1 OnJump press"), 3);
    }

    /// <summary>
    /// Player 1 starts at 100.0%, so the three holds cost 0, 5 and 12 balance: a short hold
    /// cancels, and the longer holds fire a light or a heavy spit.
    /// </summary>
    [Theory]
    [InlineData("0.3", "100.0%")]
    [InlineData("0.6", "95.0%")]
    [InlineData("1.6", "88.0%")]
    public void SpitChargeCancelsOrFiresLightOrHeavy(string hold, string p1Balance)
    {
        string output = Play(Pick + $"p2 OnAtkSpit press\nwait {hold}\np2 OnAtkSpit release\nwait 0.5");
        Assert.Contains($"p1 Caramel (-1.00, 0.50) {p1Balance}", output);
        Assert.DoesNotContain("spit-", Last(output, "p2"));
        Assert.DoesNotContain(Engine.objects, g => g.name == "Spit");
    }

    [Fact]
    public void HeadbuttAndKickHitOncePerSwingAndLockUntilTheClipEnds()
    {
        // A height of 92 means player 2 lost 8 from the headbutt alone, because the kick and the
        // move pressed during the swing did nothing. In the second run the clips are half a second
        // apart, so both land, for 13.6 in all.
        Play(Pick + "p1 OnAtkHeadbutt\np1 OnAtkKick\np1 OnMove 1\nwait 0.3");
        Assert.Equal(-1f, Get<Transform>(1).position.x, 3);
        Assert.Equal(92f, Get<llamaCombat>(2).balance, 3);
        Play(Pick + "p1 OnAtkHeadbutt\nwait 0.5\np1 OnAtkKick\nwait 0.5");
        Assert.Equal(86.4f, Get<llamaCombat>(2).balance, 3);
        Assert.True(Get<PlayerMovement>(1)._canMove);
    }

    [Fact]
    public void HitStunsForStunTimeThenTheFighterWalksAgain()
    {
        Assert.Contains("p1 Caramel (-1.10, 0.50) 90.0% hit mash", Play(Pick + "key X\np1 OnMove -1\nwait 0.4"));
        Play(Pick + "key X\np1 OnMove -1\nwait 0.8");
        Assert.True(Get<Transform>(1).position.x < -1.5f);
    }

    [Fact]
    public void MashingPaysOnlyWithAtLeastOneLeftWhenTheWindowCloses()
    {
        // After key X leaves player 1 at 90, seven presses in the window bring balance back to
        // 100, while five leave it at 90.
        Play(Pick + "key X\n" + Repeat("p1 OnRegainBalance press", 7) + "wait 2");
        Assert.Equal(100f, Get<llamaCombat>(1).balance, 3);
        Play(Pick + "key X\n" + Repeat("p1 OnRegainBalance press", 5) + "wait 2");
        Assert.Equal(90f, Get<llamaCombat>(1).balance, 3);
    }

    [Fact]
    public void RevengeHitPaysAtOnceAndLightsAnIndicator()
    {
        Assert.Contains("p1 Caramel (-1.00, 0.50) 96.7% mash revenge 1", Play(Pick + "key X\np1 OnAtkHeadbutt\nwait 0.5"));
    }

    [Fact]
    public void ThreeRevengesMakeBerserkUntilBalanceRunsDown()
    {
        string revenges = "key X\n" + Repeat("p1 OnAtkHeadbutt\nwait 0.5", 3);
        Assert.Contains("revenge 3 cloud berserk", Play(Pick + revenges));
        // Berserk doubles the attack stat: 2.4 here against the 1.2 expected once berserk has run
        // out.
        Assert.Equal(2.4f, Get<llamaCombat>(1).atkStat, 3);
        string output = Play(Pick + revenges + "wait 8");
        llamaCombat p1 = Get<llamaCombat>(1);
        Assert.Equal((1.2f, 0, true, 20f), (p1.atkStat, p1.revengeCounter, p1._isRecovering, p1.balanceRecovery));
        Assert.Contains("revenge 0", Last(output, "p1"));
        Assert.DoesNotContain("berserk", Last(output, "p1"));

        // A fourth revenge during berserk keeps the count at the last indicator.
        Play(Pick + revenges + "key X\np1 OnAtkHeadbutt\nwait 0.5");
        Assert.Equal(3, Get<llamaCombat>(1).revengeCounter);

        // The third revenge lands as key X drops balance to 20 or less: attack was never doubled.
        string kicked = Repeat("key X", 6) + Repeat("p1 OnAtkHeadbutt\nwait 0.5", 2) + "p2 OnAtkKick\nwait 0.5\n";
        Play(Pick + kicked + "p1 OnAtkHeadbutt\n" + Repeat("wait 0.02", 5) + "key X\nwait 0.02");
        Assert.Equal((1.2f, 0), (Get<llamaCombat>(1).atkStat, Get<llamaCombat>(1).revengeCounter));
    }

    [Fact]
    public void MilkBuysBalanceOnlyWithAFullThreshold()
    {
        string output = Play(Pick + "key X\nkey X\np1 OnDrinkMilk press\n" + Repeat("p1 GenerateMilk", 5) + "wait 0\n" + Repeat("p1 OnDrinkMilk press", 2) + "wait 0");
        Assert.Contains("80.0% hit mash revenge 0 milk-1", output);
        Assert.Contains("95.0% hit mash revenge 0\n", output);
        Assert.Equal(0f, Get<milk>(1).currentMilk);
    }

    [Fact]
    public void BalanceIsClampedAndShownWithOneDecimal()
    {
        string output = Play(Pick + Repeat("p1 GenerateMilk", 5) + "p1 OnDrinkMilk press\nkey X\nwait 0.02");
        Assert.Contains("p1 Caramel (-1.00, 0.50) 90.0%", output);
        Assert.Contains("p2 Snowball (1.00, 0.50) 93.3%", output);
    }

    [Fact]
    public void KnockoutNamesTheWinnerAndANewMatchCanBePicked()
    {
        // Twelve key X presses at 10 each take player 1 from 100 down to 0. Pick.Substring(12)
        // drops the 12 characters of "click Start\n", so after the knockout the script goes
        // straight to picking in fighter select.
        string output = Play(Pick + Repeat("key X", 12) + Pick.Substring(12) + "wait 0");
        Assert.Single(output.Split('\n'), line => line == "Player 2 wins!");
        Assert.Contains("p1 Caramel (-1.00, 0.50) 100.0%", Last(output, "p1"));
        // There must be exactly one PlayerManager left, the new one from fighter select.
        Assert.Single(Engine.objects, g => g.tag == "PlayerManager");
    }

    [Fact]
    public void DebugKeyXDealsTenTestDamage()
    {
        Play(Pick + "key X");
        // Player 2 loses 10 / 1.5, about 6.667, which is the 93.3% printed in the clamp test.
        Assert.Equal((90f, 100 - 10 / 1.5f), (Get<llamaCombat>(1).balance, Get<llamaCombat>(2).balance));
    }

    /// <summary>
    /// Each case applies a hit of 4 at a different balance. From 81 the hit takes 4 (77); from 80
    /// it takes 4.8 (×1.2); from 50 it takes 6 (×1.5); from 30 it takes 6.8 (×1.7); from 10 it
    /// takes 8 (×2).
    /// </summary>
    [Theory]
    [InlineData(81, 77)]
    [InlineData(80, 75.2)]
    [InlineData(50, 44)]
    [InlineData(30, 23.2)]
    [InlineData(10, 2)]
    public void LowerBalanceTiersMultiplyDamage(float balance, float after)
    {
        Play(Pick);
        llamaCombat p1 = Get<llamaCombat>(1);
        p1.balance = balance;
        Engine.Frame();
        p1.GotHit(4);
        Assert.Equal(after, p1.balance, 3);
    }
}
