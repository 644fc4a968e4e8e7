/*
 * Shows the PvE score panel: a counting total-score label, a progress slider across grade bands,
 * and a grade icon that pops with tweens, a glow and a sound when the grade rises. PlayScoreCount
 * compares the grades of the previous and the new score through BattleHelper and tells the slider
 * how many bands to pass. Each time the slider overflows it calls OverLoopCount, which advances
 * _currentGrade and replays the grade pop. preScore and _currentGrade carry this state between
 * calls.
 */
using UnityEngine;

public class BattlePvEScore : MonoBehaviour
{
    GameObject texturePvEGradeShining;
    UILabelCount scoreLabelCount;
    UISprite spritePvEGrade;
    /// <summary>
    /// Assigned on the component rather than looked up, and Awake registers the overflow callback
    /// on it, so it must be set before Awake runs.
    /// </summary>
    public UISliderAnimation scoreSlider;

    /// <summary>
    /// Score from the previous PlayScoreCount call, used to work out how many grades the slider
    /// must pass.
    /// </summary>
    int preScore = 0;
    int nextLampScore = 0;

    private int _currentGrade = 0;


    void Awake()
    {
        scoreLabelCount = transform.Find( "LabelTotalScore" ).GetComponent<UILabelCount>();
        spritePvEGrade = transform.Find( "SpritePvEGrade" ).GetComponent<UISprite>();
        texturePvEGradeShining = transform.Find( "Shining" ).gameObject;
        scoreSlider.SetOverLoopDelegate( OverLoopCount );
        spritePvEGrade.spriteName = spritePvEGrade.spriteName = GameDB.GamePvEBase.GetGradeIcon( 0 );
    }

    public void PlayScoreCount( int region_id, int base_id, int currentScore )
    {
        GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo( base_id );
        if ( info == null )
            return;

        int preGrade = BattleHelper.LampPointByScore( base_id, preScore );
        int curGrade = BattleHelper.LampPointByScore( base_id, currentScore );
        
        

        int minScore = 0;
        nextLampScore = BattleHelper.GetMaxScoreByLamp( base_id, curGrade );
        if ( curGrade > 0 )
            minScore = BattleHelper.GetMaxScoreByLamp( base_id, curGrade - 1 );

        // Slider position within the current grade band, where nextLampScore is the band's top and
        // minScore the top of the band below (0 for grade 0). With bounds 1000 and 2000, a score
        // of 1500 gives (1500 - 1000) / (2000 - 1000) = 0.5; values above 1 are clamped.
        float sliderValue = (float)( currentScore - minScore ) / (float)( nextLampScore - minScore );
        sliderValue = ( sliderValue > 1f ) ? 1f : sliderValue;
        

        scoreSlider.speed = 0.01f;
        // The second argument is the number of grade boundaries crossed since the last call, and
        // the slider reports each crossing through OverLoopCount.
        scoreSlider.PlayFromCurrent( sliderValue, curGrade-preGrade, true );

        preScore = currentScore;

        scoreLabelCount.TargetNum = currentScore;
        scoreLabelCount.Play();
    }

    public void ResetPvEGrade( int region_id, int base_id, int currentScore )
    {
        if ( base_id <= 0 )
            return;

        GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo( base_id );
        if ( info == null )
            return;

        int curGrade = BattleHelper.LampPointByScore( base_id, currentScore );
        
        // Animates only when the grade rises above the recorded one; a lower or equal grade just
        // overwrites _currentGrade.
        if ( curGrade > _currentGrade )
        {            
            spritePvEGrade.spriteName = spritePvEGrade.spriteName = GameDB.GamePvEBase.GetGradeIcon( curGrade );
            spritePvEGrade.GetComponent<TweenScale>().Reset();
            spritePvEGrade.GetComponent<TweenScale>().Play( true );
            spritePvEGrade.GetComponent<TweenAlpha>().Reset();
            spritePvEGrade.GetComponent<TweenAlpha>().Play( true );

            texturePvEGradeShining.SetActive( true );
            texturePvEGradeShining.GetComponent<TweenScale>().Reset();
            texturePvEGradeShining.GetComponent<TweenScale>().Play( true );

            BGMPlayer.PlayOneShot( "TRAINING_START" );
        }

        _currentGrade = curGrade;
    }

    /// <summary>
    /// Unconditionally shows the icon for the given grade and replays the scale and alpha tweens,
    /// the glow and the sound.
    /// </summary>
    public void ResetPvEGrade( int grade )
    {
        spritePvEGrade.spriteName = spritePvEGrade.spriteName = GameDB.GamePvEBase.GetGradeIcon( grade );
        spritePvEGrade.GetComponent<TweenScale>().Reset();
        spritePvEGrade.GetComponent<TweenScale>().Play( true );
        spritePvEGrade.GetComponent<TweenAlpha>().Reset();
        spritePvEGrade.GetComponent<TweenAlpha>().Play( true );

        texturePvEGradeShining.SetActive( true );
        texturePvEGradeShining.GetComponent<TweenScale>().Reset();
        texturePvEGradeShining.GetComponent<TweenScale>().Play( true );

        BGMPlayer.PlayOneShot( "TRAINING_START" );
    }

    void DisablePvEGradeShining()
    {
        texturePvEGradeShining.SetActive( false );
    }

    public void OverLoopCount( int count )
    {
        // Each slider overflow advances exactly one grade, regardless of the count passed in.
        _currentGrade++;
        ResetPvEGrade( _currentGrade );
    }
}
