using System;
using UnityEngine;

/// <summary>
/// Use this attribute on customizable dropdown properties.
/// This attribute expects a selection key, constant across all instances
/// and used to identify the current selected value in the UI
/// and one value that represent the selection itself.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class CustomDropDownPropertyAttribute : PropertyAttribute
{
  public string SelectedKey { get; private set; }
  public int SelectedValue { get; private set; }
  public CustomDropDownPropertyAttribute(string key, int value)
  {
    SelectedKey = key;
    SelectedValue = value;
  }

  /// <summary>
  /// This form leaves SelectedKey null and SelectedValue at 0.
  /// </summary>
  public CustomDropDownPropertyAttribute()
  {
  }
}

/// <summary>
/// UseCustomUrl is off and Url is empty by default. UrlName is set only through the constructor.
/// </summary>
[Serializable]
public class CustomUrlProperty
{
  public bool UseCustomUrl = false;
  public string UrlName = "";
  public string Url = "";

  public CustomUrlProperty(string urlName)
  {
    UrlName = urlName;
  }
}

/// <summary>
/// The custom size is off by default, with Size 0.
/// </summary>
[Serializable]
public class MaxStorageSizeProperty
{
  public bool UseCustomMaxStorageSize = false;
  public long Size = 0;
}
