using System;
using UnityEngine;

// Inspector marker: the value is shown but not editable (AppView's injected settings). No editor here, so it only marks.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ReadOnlyAttribute : PropertyAttribute { }
