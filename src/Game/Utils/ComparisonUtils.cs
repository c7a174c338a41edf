/*
 * Evaluates one of six comparison rules on two ints or two floats. The int version uses exact
 * operators. The float version treats values within Mathf.Approximately's tolerance as equal, but
 * still uses strict operators for Less and Greater. Near-equal floats can therefore satisfy
 * opposite rules at once. Both versions throw ArgumentOutOfRangeException for a rule value outside
 * the enum, for example an int cast to ComparisonRule.
 */
using System;
using UnityEngine;

namespace Game.Utils {
  public static class ComparisonUtils {
    public enum ComparisonRule {
      Less, LessOrEqual, Greater, GreaterOrEqual, Equal, NotEqual
    }

    public static bool Compare(int a, int b, ComparisonRule comparisonRule) {
      switch(comparisonRule) {
        case ComparisonRule.Less:           return a < b;
        case ComparisonRule.LessOrEqual:    return a <= b;
        case ComparisonRule.Greater:        return a > b;
        case ComparisonRule.GreaterOrEqual: return a >= b;
        case ComparisonRule.Equal:          return a == b;
        case ComparisonRule.NotEqual:       return a != b;
        default:
          throw new ArgumentOutOfRangeException("comparisonRule", comparisonRule, null);
      }
    }

    public static bool Compare(float a, float b, ComparisonRule comparisonRule) {
      switch(comparisonRule) {
        case ComparisonRule.Less:           return a < b;           
        // Equality uses a tolerance, so LessOrEqual holds for values slightly above b as well. For
        // example, a = 1.0000001f and b = 1f gives false for a < b but true for Approximately.
        case ComparisonRule.LessOrEqual:    return a < b || Mathf.Approximately(a, b);
        // No tolerance applies here. For example, with a = 1.0000001f and b = 1f, Greater is true
        // even though Equal is also true.
        case ComparisonRule.Greater:        return a > b;           
        case ComparisonRule.GreaterOrEqual: return a > b || Mathf.Approximately(a, b);
        case ComparisonRule.Equal:          return Mathf.Approximately(a, b);
        case ComparisonRule.NotEqual:       return !Mathf.Approximately(a, b);
        default:                            throw new ArgumentOutOfRangeException("comparisonRule", comparisonRule, null);
        }
    }
  }
}
