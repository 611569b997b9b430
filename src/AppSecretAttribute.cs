using System;
using UnityEngine;

/// <summary>
/// Use this attribute to define Application Secret fields that will be shown in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AppSecretAttribute : PropertyAttribute
{
  public string Name { get; set; }

  public AppSecretAttribute()
  {
  }

  /// <summary>
  /// Name stays null when the parameterless constructor is used.
  /// </summary>
  public AppSecretAttribute(string name) : base()
  {
    Name = name;
  }
}
