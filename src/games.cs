/*
 * Maps the games rows of Parse to a typed object. Each property reads and writes, through
 * GetProperty and SetProperty, the column that its ParseFieldName attribute names. Numbers and
 * dates that are not set on a row read as 0 and DateTime.MinValue.
 */
using System;
using Parse;

/// <summary>
/// The Parse class games.
/// One row per player and game: who installed which game, on what, and from where.
/// </summary>
[ParseClassName("games")]
public class games : ParseObject
{
    [ParseFieldName("user_id")]
    public string user_id
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// time_stamp is a column of its own, apart from the createdAt and updatedAt that Parse keeps
    /// for every row.
    /// </summary>
    [ParseFieldName("time_stamp")]
    public DateTime time_stamp
    {
        get { return GetProperty<DateTime>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("game_id")]
    public int game_id
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("os")]
    public string os
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("os_version")]
    public string os_version
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("media_source")]
    public string media_source
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("cracked")]
    public string cracked
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
}
