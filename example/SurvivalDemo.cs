using System;
using UnityEngine;

public static class SurvivalDemo
{
    public static void Run()
    {
        SurvivalScene s = SurvivalScene.Build();
        for (int i = 0; i < 20; i++)
        {
            Host.StepSeconds(1f);
            string e = "";
            foreach (Enemy en in UnityEngine.Object.FindObjectsOfType<Enemy>()) e += $" {en.name}@{en.transform.position} {en.GetHealth()} {en.GetAnimator()?.GetComponent<Animator>().CurrentState};";
            Console.WriteLine($"t={Time.time:0.0} round {s.RoundText.text} hp {s.HealthText.text} {e}");
        }
        foreach (Exception e in Host.Exceptions) Console.WriteLine(e);
    }
}
