// Stand-in for the studio framework's Telemetry: keeps each event in memory (name and argument); nothing is sent.
using System.Collections.Generic;

public static class Telemetry
{
    // The events recorded, e.g. "RecipeStarted(Sandwich)".
    public static readonly List<string> Events = new List<string>();

    private static void Record(string name, string argument = null)
    {
        Events.Add(argument == null ? name : name + "(" + argument + ")");
    }

    public static void Session_User_Type(string userType) { Record("Session_User_Type", userType); }
    public static void IAP_StartTime() { Record("IAP_StartTime"); }
    public static void IAP_First_Served_Timer_Start() { Record("IAP_First_Served_Timer_Start"); }
    public static void Intro_Budge(string result) { Record("Intro_Budge", result); }
    public static void Intro_Game(string result) { Record("Intro_Game", result); }
    public static void Intro_Replay(string result) { Record("Intro_Replay", result); }
    public static void RecipeTapped(string recipeName) { Record("RecipeTapped", recipeName); }
    public static void RecipeStarted(string recipeName) { Record("RecipeStarted", recipeName); }
    public static void RecipeStartTimer(string recipeName) { Record("RecipeStartTimer", recipeName); }
    public static void RecipePaidStarted(string recipeName) { Record("RecipePaidStarted", recipeName); }
    public static void RecipeTrialStarted(string recipeName) { Record("RecipeTrialStarted", recipeName); }
    public static void RecipeRequest(string requestValue) { Record("RecipeRequest", requestValue); }
    public static void LunchboxStarted(string recipeName) { Record("LunchboxStarted", recipeName); }
    public static void LunchboxStartTimer(string recipeName) { Record("LunchboxStartTimer", recipeName); }
    public static void LunchboxPaidStarted(string recipeName) { Record("LunchboxPaidStarted", recipeName); }
    public static void LunchboxTrialStarted(string recipeName) { Record("LunchboxTrialStarted", recipeName); }
    public static void LunchboxEndTimer(string recipeName) { Record("LunchboxEndTimer", recipeName); }
    public static void LunchboxCompleted() { Record("LunchboxCompleted"); }
    public static void LunchboxPaidCompleted() { Record("LunchboxPaidCompleted"); }
    public static void LunchboxTrialCompleted() { Record("LunchboxTrialCompleted"); }
}
