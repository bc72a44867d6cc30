/*
 * Maps the cross_marketing rows of Parse to a typed object. Each property reads and writes the
 * column named in its ParseFieldName through ParseObject's GetProperty and SetProperty, which find
 * the column from the calling property's name. Per-platform values sit in separate columns: the
 * unsuffixed image and url beside their android variants, top images per platform, and one update
 * date each for iOS, Android and Amazon.
 */
using System;
using Parse;

/// <summary>
/// The Parse class cross_marketing.
/// A cross-promotion entry: the promoted game, its images and banner links per platform.
/// </summary>
[ParseClassName("cross_marketing")]
public class cross_marketing : ParseObject
{
    [ParseFieldName("game_id")]
    public int game_id
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// A pointer to the catalogue entry. Unless the query includes it or it is fetched, only its
    /// objectId is loaded.
    /// </summary>
    [ParseFieldName("games_id")]
    public games_id games_id
    {
        get { return GetProperty<games_id>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("image")]
    public string image
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("image_android")]
    public string image_android
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("top_image_ios")]
    public string top_image_ios
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("top_image_android")]
    public string top_image_android
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("url")]
    public string url
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("url_android")]
    public string url_android
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// A column that is not set reads as the type's default, so a missing date gives
    /// DateTime.MinValue and a missing game_id gives 0.
    /// </summary>
    [ParseFieldName("date_update_ios")]
    public DateTime date_update_ios
    {
        get { return GetProperty<DateTime>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("date_update_android")]
    public DateTime date_update_android
    {
        get { return GetProperty<DateTime>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("date_update_amazon")]
    public DateTime date_update_amazon
    {
        get { return GetProperty<DateTime>(); }
        set { SetProperty(value); }
    }
}
