/*
 * An empty field attribute that a property drawer can target.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public class FilePathAttribute : PropertyAttribute {
}
