/*
 * A method attribute that stores a method name and a button width. The width is
 * kDefaultButtonWidth, 80 by default, unless set through ButtonWidth.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class InspectorButtonAttribute : PropertyAttribute
{
  /// <summary>
  /// Static and read when each attribute is created, so changing it affects only attributes created
  /// afterwards.
  /// </summary>
  public static float kDefaultButtonWidth = 80;

  public readonly string MethodName;

  private float _buttonWidth = kDefaultButtonWidth;

  public InspectorButtonAttribute(string MethodName)
  {
    this.MethodName = MethodName;
  }

  public float ButtonWidth
  {
    get { return _buttonWidth; }
    set { _buttonWidth = value; }
  }
}
