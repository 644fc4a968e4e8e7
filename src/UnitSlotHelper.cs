/*
 * Derives training time, training and strengthening costs, training experience, level gain, sale
 * price and fusion cost for owned characters. Each result comes from looking up characters by
 * serial in UserDB and reading per-grade tables in GameDB. Most methods return 0 or a default
 * value when the target character is missing.
 */
using System.Collections.Generic;

/// <summary>
/// 슬롯 영웅 관련 기능들을 모아놓은 유틸 클래스
/// </summary>
public class UnitSlotHelper
{
    public static int[] gradeDefaultExp = { 500, 1500, 5000, 15000, 25000 };

    /// <summary>
    /// 수련 소요시간
    /// </summary>
    public static int GetTrainingTime(int targetSrl)
    {
        // A missing character gives 0. Otherwise the period is read from the training settings for
        // the character's grade.
        var item = UserDB.instance.GetUserOwnedCharacter(targetSrl);
        if (item != null)
        {
            var setting = GameDB.instance.GetTrainingSetttingInfo(item.grade);
            return setting.training_period;
        }
        return 0;
    }
    /// <summary>
    /// 수련 완료 비용
    /// </summary>
    public static int GetImmediateTrainingCost(int remainTrainingMin)
    {
        int balanceSettingValue = GameDB.instance.GetBalanceSettingValue("training_complete_crystal");
        // Rounds up minutes divided by the balance value. Example: 25 minutes with a setting of 10
        // gives 2.5, which becomes a cost of 3.
        int costValue = UnityEngine.Mathf.CeilToInt((float)remainTrainingMin / (float)balanceSettingValue);
        if (costValue == 0) // 0분이면 한번은 실행 가능하도록 되어야 함
            costValue = 1;

        return costValue;
    }

    /// <summary>
    /// 수련 재료 비용
    /// </summary>
    public static int GetTrainingCost(long targetSrl, List<long> materialSrls)
    {
        int totalCost = 0;
        int nonzeroMaterialCount = 0;

        var mainSrl = UserDB.instance.GetUserOwnedCharacter(targetSrl);

        // Materials that resolve are charged by their own grade. The target's cost for its grade
        // is added only if at least one material resolved. Example: two materials at 100 and a
        // target at 50 give 250.
        if (mainSrl != null)
        {
            // 재료 별 비용 합산
            foreach (var item in materialSrls)
            {
                var subCard = UserDB.instance.GetUserOwnedCharacter(item);
                if (subCard != null)
                {
                    var setting = GameDB.instance.GetTrainingSetttingInfo(subCard.grade);
                    totalCost += setting.material_cost;
                    nonzeroMaterialCount++;
                }
            }

            // 재료가 있으면 본체 비용 합산
            if (nonzeroMaterialCount > 0)
            {
                var mainSetting = GameDB.instance.GetTrainingSetttingInfo(mainSrl.grade);
                totalCost += mainSetting.target_cost;
            }
        }
        return totalCost;
    }

    /// <summary>
    /// 강화 소모 골드
    /// </summary>
    public static int GetStrengthCost(long targetSrl)
    {
        int gold = 0;
        var mainSrl = UserDB.instance.GetUserOwnedCharacter(targetSrl);
        if (mainSrl != null)
        {
            // The gold cost depends on the target's current strength grade. A missing character or
            // table entry gives 0.
            GameDB.CharacterStrengthInfo scInfo = GameDB.instance.GetCharacterStrengthInfo(mainSrl.strengthGrade);
            if (scInfo != null)
            {
                gold = scInfo.cost;
            }
        }
        return gold;
    }

    /// <summary>
    /// 재료로 할 경우 경험치
    /// </summary>
    public static int GetExpByTraining(long targetSrl, List<long> materialSrls)
    {
        int expValue = 0;

        var targetItem = UserDB.instance.GetUserOwnedCharacter(targetSrl);
        if (targetItem != null)
        {
            GameDB.CharacterInfo characterInfo = targetItem.characterInfo;
            if (characterInfo != null)
            {
                for (int i = 0; i < materialSrls.Count; ++i)
                {
                    var materialItem = UserDB.instance.GetUserOwnedCharacter(materialSrls[i]);
                    if (materialItem != null)
                    {
                        var expInfo = GameDB.instance.GetTrainingMaterialExpInfo(materialItem.characterInfo.material_exp_id);
                        // The experience table is indexed by material strength grade divided by
                        // ten. Example: strength grade 25 reads index 2.
                        var baseExp = expInfo.exp_table[materialItem.strengthGrade / 10];
                        // A material with the same original character id as the target multiplies
                        // its experience. Example: 300 with a multiple of 2 gives 600.
                        if (targetItem.characterInfo.character_original_id == materialItem.characterInfo.character_original_id)
                        {
                            baseExp *= expInfo.exp_multiple;
                        }
                        expValue += baseExp;
                    }
                }
            }
        }

        return expValue;
    }

    /// <summary>
    /// 레벨업 정보
    /// </summary>
    public static int GetLevelByExp(int targetSrl, int getExp)
    {
        UserDB.UserOwnedCharacter	subCard = UserDB.instance.GetUserOwnedCharacter( targetSrl );

        // The serial must resolve, because subCard is used without a check. The result is the
        // number of levels gained, not a level.
        int	finalExp = subCard.exp + getExp;

        // Both levels are capped at the character's max level. Example: level 4 before and 6 after
        // returns 2.
        int afterLevel = CharacterHelper.CharacterLevelByExp(subCard.grade, finalExp, subCard.characterInfo.max_level);
        int beforeLevel = CharacterHelper.CharacterLevelByExp(subCard.grade, subCard.exp, subCard.characterInfo.max_level);

        return afterLevel - beforeLevel;
    }

    /// <summary>
    /// 특훈 확률
    /// </summary>
    public static bool GetSpecialTraining(int targetSrl, Dictionary<int, int> materialSrls)
    {
        System.Random r = new System.Random();
        // Next(0, 2) yields 0 or 1, so the result is true whenever it yields 1.
        int randomNumber = r.Next(0, 2);

        if (randomNumber > 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// 판매시 획득 가격
    /// </summary>
    public static GameDB.CharacterSalePrice GetCharacterSalePrice(long characterSrl)
    {
        var item = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        if (item != null)
        {
            // The price depends on strength grade, grade and whether the race is GoldMaterial.
            // Honor points are then cleared for non-hero characters.
            GameDB.CharacterSalePrice price = GameDB.instance.GetCharacterSellPrice(item.strengthGrade, item.grade, item.characterInfo.race == CharacterRace.GoldMaterial);

            if (item.characterInfo.is_hero == false)
                price.honorPoint = 0;

            return price;
        }
        return new GameDB.CharacterSalePrice();
    }

    public static int GetFusionCost(List<long> materialSrls)
    {
        int dia = 0;
        // The cost is taken from the first material's grade alone, so the list must be non-empty
        // and its first serial must resolve.
        var salperItem = UserDB.instance.GetUserOwnedCharacter(materialSrls[0]);
        dia = GameDB.instance.GetFusionCost(salperItem.grade);
        return dia;
    }
}
