/*
 * Turns a training's table values into the numbers shown in its description text.
 * GetTrainingDescValue picks one TrainingProperty field by reference id, then applies a scaling
 * rule chosen by calculation id. GetTrainingDesc splits slash-separated lists of both ids,
 * computes one value per pair, formats each as a number and substitutes them into the localized
 * string. It can optionally color-wrap each placeholder.
 */
using System;
using System.Text.RegularExpressions;

namespace LeaderTraining
{
  public class Description
  {
    /// <summary>
    /// Reference ids 101-104, 201-209 and 301-317 each select one TrainingProperty field, converted
    /// through float before becoming double; any other id leaves the value at 0.
    /// </summary>
    public static double GetTrainingDescValue(TrainingProperty _trainingProp, int _refId, int _calcId)
    {
      AbilityProperty ability = (AbilityProperty) null;
      double num = 0.0;
      // The ability row is looked up only when ABIL_ID_1 is nonzero, otherwise it stays null; only
      // calculation 3 reads it.
      if ((int) _trainingProp.ABIL_ID_1 != 0)
        ability = GameBridge.GetAbility((int) _trainingProp.ABIL_ID_1);
      switch (_refId)
      {
        case 101:
          num = (double) (float) _trainingProp.HP;
          break;
        case 102:
          num = (double) (float) _trainingProp.UNIT_ATK;
          break;
        case 103:
          num = (double) (float) _trainingProp.STRUCTURE_ATK;
          break;
        case 104:
          num = (double) (float) _trainingProp.MOVE_SPEED;
          break;
        case 201:
          num = (double) (float) _trainingProp.SKILL_RANGE;
          break;
        case 202:
          num = (double) (float) _trainingProp.LENGTH;
          break;
        case 203:
          num = (double) (float) _trainingProp.DAMAGE;
          break;
        case 204:
          num = (double) (float) _trainingProp.COOLTIME;
          break;
        case 205:
          num = (double) (float) _trainingProp.SKILL_PARAM1;
          break;
        case 206:
          num = (double) (float) _trainingProp.SKILL_PARAM2;
          break;
        case 207:
          num = (double) (int) _trainingProp.ABIL_ID_1;
          break;
        case 208:
          num = (double) (int) _trainingProp.ABIL_ID_2;
          break;
        case 209:
          num = (double) (int) _trainingProp.ABIL_ID_3;
          break;
        case 301:
          num = (double) (float) _trainingProp.ABIL_DEALY_TIME;
          break;
        case 302:
          num = (double) (float) _trainingProp.ABIL_TIME;
          break;
        case 303:
          num = (double) (float) _trainingProp.LEVEL_TIME;
          break;
        case 304:
          num = (double) (float) _trainingProp.ABIL_TICK;
          break;
        case 305:
          num = (double) (float) _trainingProp.ABIL_PARAM1;
          break;
        case 306:
          num = (double) (float) _trainingProp.LEVEL_PARAM1;
          break;
        case 307:
          num = (double) (float) _trainingProp.ABIL_PARAM2;
          break;
        case 308:
          num = (double) (float) _trainingProp.LEVEL_PARAM2;
          break;
        case 309:
          num = (double) (float) _trainingProp.ABIL_PARAM3;
          break;
        case 310:
          num = (double) (float) _trainingProp.LEVEL_PARAM3;
          break;
        case 311:
          num = (double) (float) _trainingProp.ABIL_PARAM4;
          break;
        case 312:
          num = (double) (float) _trainingProp.LEVEL_PARAM4;
          break;
        case 313:
          num = (double) (float) _trainingProp.ABIL_PARAM5;
          break;
        case 314:
          num = (double) (float) _trainingProp.LEVEL_PARAM5;
          break;
        case 315:
          num = (double) (float) _trainingProp.CONDITION_PARAM1;
          break;
        case 316:
          num = (double) (float) _trainingProp.CONDITION_PARAM2;
          break;
        case 317:
          num = (double) (float) _trainingProp.CONDITION_PARAM3;
          break;
      }
      switch (_calcId)
      {
        case 1:
          // Calculation 1 scales by 100 before the MathUtil rounding, so 0.15 becomes 15.
          double d = num * 100.0;
          double num1 = MathUtil.Floor(d, 2);
          num = MathUtil.Ceil(num1);
          break;
        case 2:
          // Calculation 2 treats the value as a multiplier and shows its excess over 1 times 100,
          // so 1.25 becomes 25.
          double num2 = (num - 1.0) * 100.0;
          double num3 = MathUtil.Floor(num2, 2);
          num = MathUtil.Ceil(num3);
          break;
        case 3:
          // Calculation 3 ignores the selected field and gives the ability's ABIL_TIME over
          // ABIL_TICK in float division; for example, 10 / 2 = 5.
          num = (double) ((float) ability.ABIL_TIME / (float) ability.ABIL_TICK);
          break;
        case 4:
          // Calculation 4 also scales by 100 but rounds with precision arguments 3 and 2 instead
          // of 2 and the default; any other calculation id returns the field value unchanged.
          double num4 = num * 100.0;
          double num5 = MathUtil.Floor(num4, 3);
          num = MathUtil.Ceil(num5, 2);
          break;
      }
      return num;
    }

    public static string GetTrainingDesc(
      string _descKey,
      int _trainingId,
      string _refId,
      string _calcId,
      bool _useColor = true)
    {
      // Without reference ids, the localized string is returned as is, placeholders and all.
      string str1 = StringTable.Get(_descKey);
      string[][] strArray = (string[][]) null;
      if (!string.IsNullOrEmpty(_refId))
      {
        // The two lists are paired by index, so "101/203" with "1/4" gives {0} from field 101 with
        // calculation 1 and {1} from field 203 with calculation 4. calcId needs at least as many
        // entries as refId, and every entry must parse as an int.
        strArray = new string[2][]{
            _refId.Split('/'),
            _calcId.Split('/')
          };
        GameBridge.GetLeaderTrainingInfoProperty(_trainingId);
        TrainingProperty trainingProperty = GameBridge.GetTrainingProperty(_trainingId);
        object[] args = new object[strArray[0].Length];
        for (int index = 0; index < strArray[0].Length; ++index)
        {
          double trainingDescValue = Description.GetTrainingDescValue(trainingProperty, int.Parse(strArray[0][index]), int.Parse(strArray[1][index]));
          double num = MathUtil.Floor(trainingDescValue, 3);
          // Each value gets a further MathUtil Floor/Ceil pass and is formatted with the general
          // "G" number format.
          args[index] = (object) StringTable.GetNumber("G", MathUtil.Ceil(num, 2));
        }
        // Any exception from the regex or the formatting is swallowed, and the string keeps the
        // last step that succeeded, so a failed Format returns the colored but unformatted text.
        try
        {
          if (_useColor)
            str1 = Regex.Replace(str1, "\\{\\d+\\}", NGUIText.EncodeColor("$0", MainSystem.config.balanceTextColor));
          str1 = string.Format(str1, args);
        }
        catch (Exception)
        {
        }
      }
      return str1;
    }
  }
}
