/*
 * Animates an NGUI slider filling by a queued amount in small steps over unscaled time, wrapping
 * past full back to the start and raising callbacks. AddValue queues more fill, Update spends it
 * mGrowValue at a time every mGrowTime seconds, and Reset drops whatever is queued.
 */
using UnityEngine;

namespace MobileGameDemo
{
/// <summary>
/// 自动增长的slider  vip 升级界面使用
/// </summary>
public class AutoGrowSlider : MonoBehaviour 
{
    public delegate void FloatHandel(float sliderValue,float totalValue);
	public delegate void VoidHandel();

	public UISlider mUISlider;
	public FloatHandel mValueUpdateHandle = null;
	public VoidHandel  mValueFinishHandel = null;
    public float mGrowTime = 0.01f;      // 多少时间增加一次
    public float mGrowValue = 0.1f;     // 每次增加多少值
	public float mTotalValue = 0;  // 一共需要增加的值
    public bool mLastZeroValueInTopNeedReset = true;

	float mDetlaTime;
    bool mDelay = false;
    float mDelayValue = 0;

	// Use this for initialization
	void Start () 
	{
		// Starting the timer at mGrowTime lets the first step happen on the first frame that has
		// queued value.
		mDetlaTime = mGrowTime;
	    mDelay = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(mTotalValue > 0)
		{
			mDetlaTime += Time.unscaledDeltaTime;
			if(mDetlaTime > mGrowTime)
			{
				float value = mUISlider.value;
				// The last step adds only what remains; e.g. with 0.05 left and mGrowValue 0.1, it
				// adds 0.05.
				value += mTotalValue > mGrowValue ? mGrowValue : mTotalValue;
				if(mValueUpdateHandle != null)
				{
					mValueUpdateHandle(value,mTotalValue);
				}
				// A full step is subtracted even when less was added, so the remainder can go
				// negative; the check below clamps it.
				mTotalValue -= mGrowValue;

				if(value >= 0.999f)
				{
					// 如果有值，而且mLastZeroValueInTopNeedReset为false，那么也需要重置一次 2015-04-14
                    bool needCallBack = true;
				    if (mTotalValue <= 0.001f && mLastZeroValueInTopNeedReset == false)
				    {// 没有值了 不需要回调
				        needCallBack = false;
				    }

				    if (needCallBack)
				    {
				        // Wraps to the start of the next round: from 0.8 with 0.5 queued and steps
				        // of 0.1, the second step reaches 1.0, becomes 0.0 and fires the finish
				        // handler, leaving 0.3 queued.
				        value = value - 1;

				        if(mValueFinishHandel != null)
				        {
				            mValueFinishHandel();
				        }
				    }				
				}
                
				mUISlider.value = value;

				if(mTotalValue <= 0.001f)
				{
					mTotalValue = 0;
				}
				mDetlaTime = 0;
			}
		}
        else
		{
		    if (mDelay)
		    {// 延时设置，因为上面直接设置没有更新
		        mUISlider.value = mDelayValue;
                
                if (mValueUpdateHandle != null)
                {
                    mValueUpdateHandle(mUISlider.value, mTotalValue);
                }
                mDelayValue = 0;
                mDelay = false;
		    }
		}
	}
	
	public void AddValue(float value)
	{
	    // 当value值很大时，修改动画过程中逐渐增长的效果需要修改这里(mTotalValue)进行大数值判断	 
		mTotalValue += value;
	}

	public void Reset()
	{
		mTotalValue = 0;
		mDetlaTime = 0;
	}
}
}
