/*
 * Maps rows of two DynamoDB tables for the object persistence model: a user's three answers, and a
 * count per choice_id.
 */
using Amazon.DynamoDBv2.DataModel;

[DynamoDBTable("oxenfree_choices_steam")]
public class UserChoicesEntry
{
    /// <summary>
    /// As the only key, user_id allows one row per user.
    /// </summary>
    [DynamoDBHashKey("user_id")]
    public string UserID;

    [DynamoDBProperty("username")]
    public string Username;

    [DynamoDBProperty("social_platform")]
    public string SocialPlatform;

    [DynamoDBProperty("q1_answer")]
    public int Q1Answer;

    [DynamoDBProperty("q2_answer")]
    public int Q2Answer;

    [DynamoDBProperty("q3_answer")]
    public int Q3Answer;
}

[DynamoDBTable("oxenfree_totals_steam")]
public class ChoiceTotalsEntry
{
    [DynamoDBHashKey("choice_id")]
    public string ChoiceID;

    [DynamoDBProperty("count")]
    public int Count;
}
