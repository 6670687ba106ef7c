/*
 * Hands out up to Count goals of one kind, each with an amount computed from its position in the
 * series, and Left counts how many remain.
 */
using System;

public class GoalVariant
{
    public GoalVariant(GoalType type, bool once, string add,int count, Func<int, int> amountFunc, int aperAfter = 0)
    {
        Type = type;
        InOneDismount = once;
        Additional = add;
        Count = count;
        Left = Count;
        AmountFunc = amountFunc;
        ApearAfter = aperAfter;
    }

    public GoalType Type { get; private set; }
    public bool     InOneDismount { get; private set; }
    public string   Additional{ get; private set; }

    public int ApearAfter { get; private set; }
    public Func<int, int> AmountFunc { get; private set; }
    public int Count { get; private set; }
    public int Left { get; private set; }

    public Goal GetNextGoal(int reward)
    {
        if (Left == 0) return null;
        var amount = 0;
        Left--;
        // AmountFunc receives the goal's 1-based number: with Count 3 the calls pass 1, 2 and 3,
        // and a fourth call returns null; without AmountFunc the amount is 0.
        if (AmountFunc != null) amount = AmountFunc(Count - Left);
        return new Goal(reward, Type, amount, InOneDismount, Additional);
    }
}
