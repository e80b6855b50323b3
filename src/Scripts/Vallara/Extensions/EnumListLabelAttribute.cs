/*
 * Carries only the enum Type given to the constructor, for an inspector drawer to read.
 */
using System;
using UnityEngine;

/// <summary>
/// 配列・リストの要素をインスペクタで列挙名のラベルで表示するための属性
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumListLabelAttribute : PropertyAttribute
{
    public readonly Type EnumType;

    public EnumListLabelAttribute(Type i_enumType)
    {
        EnumType = i_enumType;
    }
}
