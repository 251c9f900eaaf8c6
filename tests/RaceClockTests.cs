/*
 * Checks that GameManager formats a race time in seconds as minutes, seconds and milliseconds,
 * using a main camera and a manager created after a host reset.
 */
using UnityEngine;
using Xunit;

public class RaceClockTests
{
    [Fact]
    public void RaceTimeShowsMinutesSecondsAndMilliseconds()
    {
        Host.Reset();
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();

        Assert.Equal("01:05:250", manager.ConvertFloatToTime(65.25f));
        // 3661.5 s gives 61 minutes, not an hour field, so minutes run past 59.
        Assert.Equal("61:01:500", manager.ConvertFloatToTime(3661.5f));
    }
}
