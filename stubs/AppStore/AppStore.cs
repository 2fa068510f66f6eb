// Stand-in for the app store (billing): its products and their prices, and purchases. A purchase answers unpaid;
// only a test's own call to AnswerPaid makes it answer paid.
using System;
using System.Collections.Generic;

public static class AppStore
{
    public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
    {
        { "bundle_classy", "$4.99" }, { "bundle_classy_old", "$9.99" },
        { "bundle_funny", "$2.99" },
        { "bundle_beach", "$3.99" }, { "bundle_beach_old", "$7.99" },
        { "bundle_starter", "$1.99" },
        { "bundle_gothic", "$3.99" },
        { "bundle_gym", "$4.99" }, { "bundle_gym_old", "$8.99" },
    };

    static bool answerPaid;

    /// <summary>For tests only: makes the next purchases answer paid.</summary>
    public static void AnswerPaid(bool paid) => answerPaid = paid;

    public static void Purchase(string productId, Action<bool> done) => done(answerPaid && Prices.ContainsKey(productId));
}
