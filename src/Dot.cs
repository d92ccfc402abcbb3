using UnityEngine;
using UnityEngine.UI;

public class Dot : MonoBehaviour
{
    public enum Mode
    {
        BASE,           // a cell of the grid
        NUMBER,         // a number on the grid
        WAIT_NUMBER,    // a number in the tray
    }

    // Moves, scale changes and a pending division take this long, on Game's scaled time.
    const float AnimTime = 0.3f;
    static readonly Color HitColor = new Color(1.0f, 0.8f, 0.3f, 1.0f);

    public Text numberText;
    public Image image;

    internal Mode mode = Mode.BASE;
    internal long number = 0;
    internal long divideNum = -1;
    internal Vector2 mPos;

    bool isMoving = false;
    float moveTim = 0.0f;
    Vector2 moveFrom;
    RectTransform moveTarget = null;

    bool isScaling = false;
    float scaleTim = 0.0f;
    float scaleFrom = 1.0f;
    float scaleTo = 1.0f;
    bool isPulse = false;
    bool isFadeOut = false;

    float divideTim = 0.0f;

    void OnEnable()
    {
        Game.main.onInvokeScaleUpdate += ScaleUpdate;
    }

    void OnDisable()
    {
        Game.main.onInvokeScaleUpdate -= ScaleUpdate;
    }

    public void UpdateMode(Mode mode, long number)
    {
        this.mode = mode;
        this.number = number;
        divideNum = -1;
        numberText.text = mode == Mode.BASE ? "" : number.ToString();
    }

    /// <summary>
    /// After delay, moves from where the dot is to its home: its cell, or its tray slot for
    /// WAIT_NUMBER; with a target, to the target instead, where the dot is absorbed and cleared.
    /// </summary>
    public void UpdatePos(float delay = 0.0f, RectTransform target = null)
    {
        isMoving = true;
        moveTim = -delay;
        moveFrom = (transform as RectTransform).anchoredPosition;
        moveTarget = target;
    }

    public void PlayBornScale()
    {
        transform.localScale = Vector3.zero;
        PlayScale(0.0f, 1.0f, 0.0f, false, false);
    }

    public void PlayFadeOut()
    {
        PlayScale(transform.localScale.x, 0.0f, 0.0f, false, true);
    }

    public void PlayTipScale(float delay)
    {
        PlayScale(1.0f, 1.2f, delay, true, false);
    }

    void PlayScale(float from, float to, float delay, bool pulse, bool fadeOut)
    {
        isScaling = true;
        scaleTim = -delay;
        scaleFrom = from;
        scaleTo = to;
        isPulse = pulse;
        isFadeOut = fadeOut;
    }

    public void SwitchHold(bool isHold = true)
    {
        isMoving = false;
        isScaling = false;
        transform.localScale = isHold ? new Vector3(1.2f, 1.2f, 1.2f) : Vector3.one;
    }

    public void SwitchHitTip(bool isHit)
    {
        image.color = isHit ? HitColor : Color.white;
    }

    public void Clear(bool isRemove)
    {
        isMoving = false;
        isScaling = false;
        gameObject.SetActive(false);
        if (isRemove)
        {
            Destroy(gameObject);
        }
        else
        {
            Game.main.RecycleDot(this);
        }
    }

    /// <summary>
    /// n divides number. divideNum gathers the least common multiple of the divisors given in
    /// one step, so number == divideNum means fully divided; number keeps its value until the
    /// absorbed dots arrive, and is divided then.
    /// </summary>
    public void DivideNumber(long n)
    {
        divideNum = divideNum == -1 ? n : divideNum / Gcd(divideNum, n) * n;
        divideTim = AnimTime;
    }

    static long Gcd(long a, long b)
    {
        while (b != 0)
        {
            long rest = a % b;
            a = b;
            b = rest;
        }
        return a;
    }

    Vector2 HomePos()
    {
        if (mode == Mode.WAIT_NUMBER)
        {
            return Game.main.waitDotsPos[(int)mPos.x];
        }
        return Game.main.zeroPos + mPos * Game.main.cellWidth;
    }

    void ScaleUpdate(float timDelta)
    {
        if (divideNum != -1)
        {
            divideTim -= timDelta;
            if (divideTim <= 0.0f)
            {
                UpdateMode(mode, number / divideNum);
            }
        }

        if (isScaling)
        {
            scaleTim += timDelta;
            if (scaleTim >= 0.0f)
            {
                float t = scaleTim >= AnimTime ? 1.0f : scaleTim / AnimTime;
                float s = scaleFrom + (scaleTo - scaleFrom) * (isPulse ? 1.0f - Mathf.Abs(1.0f - 2.0f * t) : t);
                transform.localScale = new Vector3(s, s, s);
                if (t >= 1.0f)
                {
                    isScaling = false;
                    if (isFadeOut)
                    {
                        Clear(false);
                        return;
                    }
                }
            }
        }

        if (isMoving)
        {
            moveTim += timDelta;
            if (moveTim >= 0.0f)
            {
                Vector2 toPos = moveTarget != null ? moveTarget.anchoredPosition : HomePos();
                (transform as RectTransform).anchoredPosition = Vector2.Lerp(moveFrom, toPos, moveTim / AnimTime);
                if (moveTim >= AnimTime)
                {
                    isMoving = false;
                    if (moveTarget != null)
                    {
                        Clear(false);
                    }
                }
            }
        }
    }
}
