/*
 * Holds one notification's texts, group and finish time; strings start empty.
 */
using System;

[Serializable]
public class NotificationClass
{
    public string Title = string.Empty;
    public string Body = string.Empty;
    public string Group = string.Empty;
    public DateTime FinTime;
}
