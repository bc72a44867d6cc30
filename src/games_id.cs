/*
 * Maps a games_id row of Parse, one game of the catalogue, to a typed object, and every property
 * goes through GetProperty and SetProperty to the column its ParseFieldName names. The version,
 * update type and interstitial groups split per store in one pattern: the unsuffixed column, then
 * _android, _amazon and _amazon_paid. Bundles, store links and app IDs carry the store in the
 * column name instead. cross_marketing points at rows of this class through its games_id field.
 */
using System.Collections.Generic;
using Parse;

/// <summary>
/// The Parse class games_id.
/// A game of the catalogue: its bundles, store links, app IDs, update info and interstitials per store.
/// </summary>
[ParseClassName("games_id")]
public class games_id : ParseObject
{
    /// <summary>
    /// game_id is a plain number, like the game_id of games and cross_marketing; nothing in this
    /// class ties those columns together.
    /// </summary>
    [ParseFieldName("game_id")]
    public int game_id
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("url_scheme")]
    public string url_scheme
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("game_bundle")]
    public string game_bundle
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("amazon_bundle")]
    public string amazon_bundle
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("amazon_bundle_paid")]
    public string amazon_bundle_paid
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("ios_url")]
    public string ios_url
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("android_url")]
    public string android_url
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("amazon_url")]
    public string amazon_url
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("amazon_url_paid")]
    public string amazon_url_paid
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("AppIDiOS")]
    public string AppIDiOS
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("AppIDAndroid")]
    public string AppIDAndroid
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("AppIDAmazon")]
    public string AppIDAmazon
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("AppIDAmazon_paid")]
    public string AppIDAmazon_paid
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// A column that is not set reads as 0, the same as a stored 0, so the two cannot be told apart
    /// through this property.
    /// </summary>
    [ParseFieldName("version_update")]
    public float version_update
    {
        get { return GetProperty<float>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("version_update_android")]
    public float version_update_android
    {
        get { return GetProperty<float>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("version_update_amazon")]
    public float version_update_amazon
    {
        get { return GetProperty<float>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("version_update_amazon_paid")]
    public float version_update_amazon_paid
    {
        get { return GetProperty<float>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// Each store's update type sits beside that store's version_update column, and both read 0
    /// when unset.
    /// </summary>
    [ParseFieldName("update_type")]
    public int update_type
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("update_type_android")]
    public int update_type_android
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("update_type_amazon")]
    public int update_type_amazon
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("update_type_amazon_paid")]
    public int update_type_amazon_paid
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// An array column read as IList&lt;string&gt;. When the column is not set, the property gives
    /// null rather than an empty list, so callers have to check for null before iterating.
    /// </summary>
    [ParseFieldName("Interstitials_iOS")]
    public IList<string> Interstitials_iOS
    {
        get { return GetProperty<IList<string>>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("Interstitials_android")]
    public IList<string> Interstitials_android
    {
        get { return GetProperty<IList<string>>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("Interstitials_amazon")]
    public IList<string> Interstitials_amazon
    {
        get { return GetProperty<IList<string>>(); }
        set { SetProperty(value); }
    }

    [ParseFieldName("Interstitials_amazon_paid")]
    public IList<string> Interstitials_amazon_paid
    {
        get { return GetProperty<IList<string>>(); }
        set { SetProperty(value); }
    }
}
