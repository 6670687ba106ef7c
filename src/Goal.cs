/*
 * Builds a goal's player-facing text once, at construction, from localized strings fetched with
 * Sl.GetValue. Progress is checked against App.UserData.GoalValue, a single counter shared by
 * whichever goal is current.
 */
using SimpleLocalization.Models;
using UnityEngine;

public class Goal
{
    public Goal(int reward, GoalType type, int amount, bool inOneDismount, string additional = "")
    {
        Reward         = reward;
        Type           = type;
        Amount         = amount;
        InOneDismount  = inOneDismount;
        Additional     = additional;
        switch (Type)
        {
            case GoalType.Score:
                Description = Sl.GetValue("GoalScore") + " " + Amount + " " + Sl.GetValue("NPoints", Amount);
                break;
            
            case GoalType.Bones:
                // With Additional set, the target word comes from the key "GoalBreak" plus
                // Additional, so Additional "X" reads "GoalBreakX"; otherwise the general
                // "GoalBones" key is used.
                Description = !string.IsNullOrEmpty(Additional) ? $"{Sl.GetValue("GoalBreak")} {Sl.GetValue("GoalBreak"+Additional)} {Amount} {Sl.GetValue("NTimes", Amount)}" : $"{Sl.GetValue("GoalBreak")} {Sl.GetValue("GoalBones")} {Amount} {Sl.GetValue("NTimes", Amount)}";
                break;
            
            case GoalType.Flips:
                Description = $"{Sl.GetValue("GoalMake")} {Amount} {Sl.GetValue("NFlips", Amount)}";
                break;
            
            case GoalType.Air:
                Description = $"{Sl.GetValue("GoalAir")} {Amount} {Sl.GetValue("NSeconds", Amount)}";
                break;
            
            case GoalType.VehicleParts:
                Description = $"{Sl.GetValue("GoalBreak")} {Amount} {Sl.GetValue("NVehicleParts", Amount)}";
                break;
            
            case GoalType.ScoreWithoutVehicle:
                Description = $"{Sl.GetValue("GoalScore")} {Amount} {Sl.GetValue("NPoints", Amount)} {Sl.GetValue("GoalWithoutVehicle")}";
                break;
            
            case GoalType.Velocity:
                Description = string.Format(Sl.GetValue("GoalVelocity"), Amount);
                // Velocity goals are always single-dismount whatever the caller passed, so their
                // text always gets the "GoalOnce" suffix.
                InOneDismount = true;
                break;

            case GoalType.TNT:
                Description = string.Format(Sl.GetValue("GoalTNT"), Amount);
                break;

            case GoalType.Arrows:
                Description = $"{Sl.GetValue("GoalArrows")} {Amount} {Sl.GetValue("NTimes", Amount)}";
                break;

            case GoalType.Saws:
                Description = $"{Sl.GetValue("GoalSaws")} {Amount} {Sl.GetValue("NTimes", Amount)}";
                break;
            
            case GoalType.ScoreAlive:
                Description = $"{Sl.GetValue("GoalScore")} {Amount} {Sl.GetValue("NPoints", Amount)} {Sl.GetValue("GoalAlive")}";
                break;

            case GoalType.Meters:
                Description = $"{Sl.GetValue("GoalMeters")} {Amount} {Sl.GetValue("NMeters", Amount)}";
                break;
        }

        // A GoalType with no case leaves Description null, and this line then turns it into text
        // that begins with a space.
        if (InOneDismount) Description += " " + Sl.GetValue("GoalOnce");
    }

    public int      Reward        { get; set; }
    public GoalType Type          { get; private set; }
    public int    Amount        { get; private set; }
    public bool   InOneDismount { get; private set; }
    public string Additional    { get; private set; }
    public string Description   { get; private set; }

    /// <summary>
    /// Progress is rounded before the comparison, so 9.6 rounds to 10 and completes a goal of 10,
    /// while 9.4 does not.
    /// </summary>
    public bool CheckForComplete() => Mathf.RoundToInt(App.UserData.GoalValue.Value) >= Amount;

    /// <summary>
    /// Clamped to 0..Amount, so a progress of 14 on a goal of 10 shows "(10 / 10)".
    /// </summary>
    public string GetAmountDescription() => "(" + Mathf.Clamp(Mathf.RoundToInt(App.UserData.GoalValue.Value), 0, Amount) + " / " + Amount + ")";
} 
