/*
 * Drives hub and level scenes through the Play base to check talking NPCs, coin and platinum
 * traders, the footrace in level two, signs and text areas. TalkersPlay loads the scene on
 * construction, and each test then places the player with StandAt and steps input with Press, Hold
 * and Run. Tests read UI state through Prompt and Selected, which return null when nothing is
 * shown. Dialogs are read line by line with Say, which waits for typing and then presses Jump.
 * Tests in one class share no state, since each xUnit test gets a new instance and so a freshly
 * loaded scene.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Talking NPCs, traders and signs in the hub and the footrace in level two, as the start places
/// them. Facing either without the title, Vertical -1 walks toward -z where they stand.
/// </summary>
public abstract class TalkersPlay : Play
{
    protected TalkersPlay(int scene = 0)
    {
        Load(scene);
    }

    protected static T Placed<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static void StandAt(float x, float z)
    {
        // Height 1 matches the grounded player height the start checks expect.
        Player.transform.position = new Vector3(x, 1f, z);
        // The short run lets the new position take effect, so an assertion right after, such as
        // the talk prompt, sees its result.
        Run(0.1f);
    }

    protected static string Prompt
    {
        // Null rather than stale text when the prompt object is inactive, so tests assert Null for
        // "no prompt".
        get { return Scenes.Prompt.gameObject.activeInHierarchy ? Scenes.Prompt.text : null; }
    }

    protected static string Selected
    {
        get { return Scenes.Events.currentSelectedGameObject ? Scenes.Events.currentSelectedGameObject.name : null; }
    }

    // Lets the line type out, then Jump goes on; returns the line read.
    protected static string Say()
    {
        Run(1.5f);
        string line = Scenes.DialogText.text;
        Press("Jump");
        Run(0.05f);
        return line;
    }

    protected static GameObject Crystal(string name)
    {
        // Unity's bool conversion on the found object is false for a missing or destroyed crystal,
        // so the result is null in both cases.
        Pickup_Crystal found = Array.Find(UnityEngine.Object.FindObjectsOfType<Pickup_Crystal>(), c => c.name == name);
        return found ? found.gameObject : null;
    }
}

public class TalkingNpcTests : TalkersPlay
{
    [Fact]
    public void TalkLocksControlTypesEachLineAndGivesControlBack()
    {
        Dialog npc = Placed<Dialog>();
        // This spot puts the player inside the NPC's talk range without walking there.
        StandAt(1f, -19.5f);
        Assert.Equal("Press 'Attack' to speak", Prompt);

        Press("Attack");
        Assert.True(Move.disableControl);
        Assert.False(Game.canPause);
        Assert.Null(Prompt);
        // Scaling by (1, 0, 1) drops height, so facing is compared on the ground plane only; a dot
        // above 0.99 means within about 8 degrees.
        Vector3 toPlayer = Vector3.Scale(Player.transform.position - npc.transform.position, new Vector3(1f, 0f, 1f)).normalized;
        Assert.True(Vector3.Dot(npc.transform.forward, toPlayer) > 0.99f);
        Assert.True(Vector3.Dot(Player.transform.forward, -toPlayer) > 0.99f);
        // After 0.6 s the first line is only partly typed, shorter than "Hello there!" but not
        // empty.
        Run(0.6f);
        string typed = Scenes.DialogText.text;
        Assert.True(typed.Length > 0 && typed.Length < "Hello there!".Length);
        // Jump while typing completes the line at once instead of moving on.
        Press("Jump");
        Assert.Equal("Hello there!", Scenes.DialogText.text);
        Run(0.05f);
        Press("Jump");
        Run(2f);
        // After the second line starts, the main camera has moved onto the NPC's cameraTransform
        // within 0.01 units.
        Assert.True(Vector3.Distance(Scenes.Get<Transform>(npc, "cameraTransform").position, Scenes.MainCamera.transform.position) < 0.01f);
        Assert.Equal("The crystal is in pieces.", Say());

        // After the last line, 1.2 s is enough for the dialog to close and control, pausing and
        // the prompt to return.
        Run(1.2f);
        Assert.False(Scenes.DialogText.gameObject.activeInHierarchy);
        Assert.False(Move.disableControl);
        Assert.True(Game.canPause);
        Assert.Equal("Press 'Attack' to speak", Prompt);
    }

    [Fact]
    public void AttackOrPauseDuringTalkChangesNothingAndLeavingEndsTheOffer()
    {
        StandAt(1f, -19.5f);
        Press("Attack");
        Run(1.5f);
        // Attack and Pause during talk must neither restart the dialog nor pause the game.
        Press("Attack");
        Press("Pause");
        Run(0.5f);
        Assert.Equal("Hello there!", Scenes.DialogText.text);
        Assert.False(Game.gamePaused);
        // The first Say rereads "Hello there!" and goes on, and the second finishes the last line.
        Say();
        Say();
        Run(1.2f);

        // Walking +z for half a second leaves the talk area, so a later Attack must open nothing.
        Hold("Vertical", 1f, 0.5f);
        Assert.Null(Prompt);
        Assert.False(Move.inDialogArea);
        Press("Attack");
        Run(0.6f);
        Assert.False(Move.disableControl);
        Assert.False(Scenes.DialogText.gameObject.activeInHierarchy);
    }
}

public class TradersTests : TalkersPlay
{
    [Fact]
    public void CoinTraderTakesTheCoinsForACrystalOnce()
    {
        StandAt(-12f, -14f);
        // Walking -z from here for 1.6 s collects 5 coins before the trader is reached.
        Hold("Vertical", -1f, 1.6f);
        Assert.Equal(5, Game.currentCoins);
        Assert.Equal("Press 'Attack' to speak", Prompt);

        Press("Attack");
        Assert.Equal("A crystal for 5 coins?", Say());
        Run(0.6f);
        // "Yes" is preselected when the choice appears, and Horizontal moves between Yes and No.
        Assert.Equal("Yes", Selected);
        Hold("Horizontal", 1f, 0.1f);
        Assert.Equal("No", Selected);
        Hold("Horizontal", -1f, 0.1f);
        Assert.Equal("Yes", Selected);
        Press("Submit");
        Assert.Equal("A deal!", Say());
        // The price of 5 takes the coin count from 5 to 0.
        Assert.Equal(0, Game.currentCoins);
        Run(1.6f);
        // The bought crystal appears 4 units straight above the player.
        Assert.Equal(Player.transform.position + Vector3.up * 4f, Crystal("Crystal (Coin)").transform.position);
        Run(2f);
        Assert.Equal("There it is.", Say());
        Run(1.2f);
        // Holding Jump reaches the crystal overhead, so the crystal count becomes 1.
        Hold("Jump", 1f, 0.4f);
        Run(1.5f);
        Assert.Equal(1, Game.currentCrystals);

        Press("Attack");
        Run(0.6f);
        // A second talk after the trade gives the closing line and takes no further coins.
        Assert.Equal("Already traded.", Say());
        Assert.Equal(0, Game.currentCoins);
    }

    [Fact]
    public void PlatinumTraderTakesJumpAsYes()
    {
        StandAt(12f, -14f);
        Hold("Vertical", -1f, 1.6f);
        Assert.Equal(3, Game.platinumCoins);

        Press("Attack");
        Say();
        Run(0.6f);
        // With the choice open, Jump is taken as yes for the platinum trader, which costs 3.
        Press("Jump");
        Assert.Equal("A deal!", Say());
        Assert.Equal(0, Game.platinumCoins);
        Run(1.6f);
        Assert.Equal(Player.transform.position + Vector3.up * 4f, Crystal("Crystal (Coin)").transform.position);
    }

    // No, or yes short of the price, keeps the coins and the offer.
    [Theory]
    [InlineData(false, "Submit", 9, "Maybe later.")]
    [InlineData(false, "Submit", 4, "Not enough coins.")]
    [InlineData(true, "Attack", 9, "Maybe later.")]
    [InlineData(true, "Jump", 2, "Not enough coins.")]
    public void NoOrTooFewCoinsKeepTheOffer(bool platinum, string answer, int coins, string reply)
    {
        // Starting at z -28 skips the coin path, so the count is set directly once the choice is
        // open.
        StandAt(platinum ? 12f : -12f, -28f);
        Press("Attack");
        Say();
        Run(0.6f);
        // Only the coin trader needs the selection moved to No; the platinum rows answer with
        // Attack or Jump.
        if (!platinum && reply == "Maybe later.")
        {
            Hold("Horizontal", 1f, 0.1f);
        }
        // Both counters get the same value so either trader sees it, for example 4 against the
        // price of 5.
        Game.currentCoins = Game.platinumCoins = coins;
        Press(answer);
        Assert.Equal(reply, Say());
        Assert.Equal(coins, platinum ? Game.platinumCoins : Game.currentCoins);
        Run(1.2f);
        Assert.Null(Crystal("Crystal (Coin)"));
        Press("Attack");
        Run(0.6f);
        // The offer repeats unchanged and dialogChoseYes is cleared, so the earlier answer is not
        // carried over.
        Assert.Equal("A crystal for " + (platinum ? 3 : 5) + " coins?", Say());
        Assert.False(Game.dialogChoseYes);
    }
}

public class FootraceTests : TalkersPlay
{
    NPC_Race racer;

    /// <summary>
    /// Each test starts in scene 2 after talking to the racer and reading the first line, with the
    /// yes or no choice open.
    /// </summary>
    public FootraceTests() : base(2)
    {
        racer = Placed<NPC_Race>();
        StandAt(10f, -18f);
        Press("Attack");
        Say();
        Run(0.6f);
    }

    void Accept()
    {
        // Submit on the preselected Yes accepts, and the two Say calls read past the lines that
        // follow.
        Press("Submit");
        Run(1f);
        Say();
        Say();
        Run(0.1f);
    }

    [Fact]
    public void WinnerGetsACrystalAndLaterTheAlreadyRacedLine()
    {
        GameObject goal = Scenes.Get<GameObject>(racer, "racingGoalObject");
        // The goal's collider stays off until a race is running, and is off again once the race is
        // over.
        Assert.False(goal.GetComponent<Collider>().enabled);
        Accept();
        Assert.True(racer.raceStarted);
        Assert.True(goal.GetComponent<MeshRenderer>().enabled);

        // Running -z for 3.8 s reaches the goal before the racer, which sets playerWon.
        Hold("Vertical", -1f, 3.8f);
        Assert.True(racer.playerWon);
        Run(5f);
        Assert.True(racer.NPCfinishedRace);
        Assert.Equal("You won! Take this.", Say());
        Run(0.3f);
        Assert.Equal(Player.transform.position + Vector3.up * 4f, Crystal("Crystal (Race)").transform.position);
        Run(2f);
        Assert.False(Move.disableControl);
        Assert.False(goal.GetComponent<Collider>().enabled);

        // The racer ends near (13, 0, -50), so starting at z -44 and walking on brings the player
        // into talk range again.
        StandAt(10f, -44f);
        Hold("Vertical", -1f, 0.5f);
        Press("Attack");
        Run(0.6f);
        Assert.Equal("You beat me already.", Say());
    }

    [Fact]
    public void RacerRunsTheWaypointsJumpsAndWinsIfFirst()
    {
        Accept();
        Vector3[] points = { new Vector3(18f, 0f, -26f), new Vector3(18f, 0f, -40f), new Vector3(13f, 0f, -50f) };
        int reached = 0;
        Vector3 top = Vector3.zero;
        // The loop is capped at 600 steps so the test ends even if the racer never finishes.
        for (int i = 0; i < 600 && !racer.NPCfinishedRace; i++)
        {
            Host.Step();
            Vector3 at = racer.transform.position;
            // reached moves on only when the racer comes within 0.5 of the next waypoint, so the
            // waypoints must be hit in order.
            reached += reached < 3 && Vector3.Distance(at, points[reached]) < 0.5f ? 1 : 0;
            top = at.y > top.y ? at : top;
        }
        Assert.Equal(3, reached);
        // The highest point must lie between z -40 and -43, which puts the jump after the second
        // waypoint and short of the third.
        Assert.True(top.y > 1f && top.z < -40f && top.z > -43f);
        // The player stood still throughout, so the racer's finish counts as the player's loss.
        Assert.True(racer.playerLost);
        Assert.True(Vector3.Distance(racer.transform.position, new Vector3(13f, 0f, -50f)) < 0.6f);

        // Reaching the goal after the racer must not set playerWon or spawn the crystal.
        Hold("Vertical", -1f, 3.8f);
        Assert.False(racer.playerWon);
        Assert.Equal("Too slow!", Say());
        Run(2f);
        Assert.Null(Crystal("Crystal (Race)"));
        StandAt(10f, -44f);
        Hold("Vertical", -1f, 0.5f);
        Press("Attack");
        Run(0.6f);
        Assert.Equal("I won last time.", Say());
    }

    [Fact]
    public void NoLeavesTheGoalHiddenAndTheRacerStill()
    {
        // Moving the selection to No before Submit declines the race.
        Hold("Horizontal", 1f, 0.1f);
        Press("Submit");
        Assert.Equal("Scared?", Say());
        Run(2f);
        Assert.False(racer.raceStarted);
        Assert.False(Scenes.Get<GameObject>(racer, "racingGoalObject").GetComponent<MeshRenderer>().enabled);
        // The racer stays within 0.01 of its start at (10, 0, -20).
        Assert.True(Vector3.Distance(new Vector3(10f, 0f, -20f), racer.transform.position) < 0.01f);
        Assert.Equal("Press 'Attack' to speak", Prompt);
    }
}

public class SignsTests : TalkersPlay
{
    [Fact]
    public void SignShowsItsImageAndHoldsThePlayerUntilJump()
    {
        Sign sign = Placed<Sign>();
        // This position is in the sign's view range, so the view prompt appears without walking.
        StandAt(-24f, -23f);
        Assert.Equal("Press 'Attack' to view sign", Prompt);
        Press("Attack");
        Run(0.5f);
        Assert.True(Scenes.Panels["Sign"].activeInHierarchy);
        // The panel must show the exact Texture2D set on this sign, not a copy or a default.
        Assert.Same(Scenes.Get<Texture2D>(sign, "signImage"), Scenes.UI.signImage.GetComponent<UnityEngine.UI.RawImage>().texture);
        Assert.Equal("Press 'Jump' to close sign", Prompt);
        Hold("Vertical", -1f, 0.5f);
        // While the sign is open, Vertical input leaves z at -23 to two decimal places.
        Assert.Equal(-23f, Player.transform.position.z, 2);

        Press("Jump");
        Run(0.5f);
        Assert.False(Scenes.Panels["Sign"].activeInHierarchy);
        Assert.False(Move.disableControl);
        Assert.Equal("Press 'Attack' to view sign", Prompt);
    }

    [Fact]
    public void AreaShowsItsDialogWhileInsideAndOneTimeAreaOnlyOnce()
    {
        GameObject area = Scenes.Texts["area"].gameObject;
        // Walking -z from here enters a text area that stays shown, and sets showingSign, only
        // while the player is inside.
        StandAt(24f, -21f);
        Hold("Vertical", -1f, 0.3f);
        Assert.True(area.activeSelf);
        Assert.True(Game.showingSign);
        Run(1f);
        Assert.True(area.activeSelf);
        // Walking back +z for 0.6 s leaves the area, which hides the text and clears showingSign.
        Hold("Vertical", 1f, 0.6f);
        Assert.False(area.activeSelf);
        Assert.False(Game.showingSign);

        // The area at z -36 is one-time: its text shows on entry and hides after 0.5 s even while
        // the player stays inside.
        StandAt(24f, -36f);
        Assert.True(area.activeSelf);
        Run(0.5f);
        Assert.False(area.activeSelf);
        Assert.False(Game.showingSign);
        // Leaving to z -30 and coming back must not show the one-time text again.
        StandAt(24f, -30f);
        StandAt(24f, -36f);
        Assert.False(area.activeSelf);
    }
}
