using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene and feeds it input lines, as the start does.
/// </summary>
static class Play
{
    public static GameManager Start(params string[] lines)
    {
        Host.Start();
        Run(lines);
        return Find<GameManager>("GameManager");
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Step(line);
        }
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
