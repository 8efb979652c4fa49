/*
 * Recognizes a quick swipe for TouchKit from the first touch only. A move or a release marks it
 * recognized once the finger has travelled far enough within timeToSwipe, and failed otherwise.
 * Listeners then read SwipeStartPoint and completedSwipeDirection. In debug mode the path and a
 * colour for the outcome are kept for drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKJumpSwipeRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKJumpSwipeRecognizer> gestureRecognizedEvent;

	public TKSwipeDirection completedSwipeDirection { get; private set; }
	public Vector2 SwipeStartPoint { get; private set; }

	const float Tan10 = 0.176f;
	const float Tan20 = 0.364f;
	const float Tan30 = 0.577f;

	private float startTime;
	private bool debug;
	private List<Vector2> points;
	private Color pointsColor;

	private float minDistance = 30f;
	private float timeToSwipe = 1f;

	public TKJumpSwipeRecognizer(float minDistance = 30f, float timeToSwipe = 1f, bool debug = false)
	{
		this.minDistance = minDistance;
		this.timeToSwipe = timeToSwipe;
		this.debug = debug;

		if (debug)
			points = new List<Vector2>();
	}

	public List<Vector2> Points
	{
		get
		{
			return points;
		}
	}

	public Color PointsColor
	{
		get
		{
			return pointsColor;
		}
	}

	internal override void fireRecognizedEvent()
	{
		if (gestureRecognizedEvent != null )
			gestureRecognizedEvent( this );
	}

	internal override bool touchesBegan( List<TKTouch> touches )
	{
		if (state == TKGestureRecognizerState.Possible)
		{
			startTime = Time.time;
			SwipeStartPoint = touches[0].position;
			_trackingTouches.Add(touches[0]);

			if (debug)
			{
				points.Clear();
				points.Add(touches[0].position);
				pointsColor = Color.yellow;
			}

			state = TKGestureRecognizerState.Began;
		}

		return false;
	}

	internal override void touchesMoved( List<TKTouch> touches )
	{
		if (state == TKGestureRecognizerState.Began)
		{
			if (debug)
				points.Add(touches[0].position);

			// Time is checked before distance, so a finger that takes longer than timeToSwipe
			// fails even if it has already travelled far enough.
			if (Time.time - startTime > timeToSwipe)
			{
				state = TKGestureRecognizerState.FailedOrEnded;
				pointsColor = Color.red;
			}
			else if (checkForSwipe( touches[0].position ))
			{
				state = TKGestureRecognizerState.Recognized;
				pointsColor = Color.green;
			}
		}
	}

	internal override void touchesEnded( List<TKTouch> touches )
	{
		if (debug)
			points.Add(touches[0].position);

		// Only a touch still in the Began state is judged at release; a swipe already recognized
		// or failed keeps its state.
		if (state == TKGestureRecognizerState.Began)
		{
			if (checkForSwipe( touches[0].position ))
			{
				state = TKGestureRecognizerState.Recognized;
				pointsColor = Color.green;
			}
			else
			{
				state = TKGestureRecognizerState.FailedOrEnded;
				pointsColor = Color.red;
			}
		}
	}

	private bool checkForSwipe(Vector2 position)
	{
		var sqrDist = (position - SwipeStartPoint).sqrMagnitude;
		// Minimum travel scales with screen width: on an 1800-pixel-wide screen it is 100 px. It
		// is compared squared, so no square root is needed.
		var minSwipeDist = Screen.width / 18f;
		
		if (sqrDist < minSwipeDist * minSwipeDist)
			return false;
				
		completedSwipeDirection = TKSwipeDirection.None;
		var x = Mathf.Abs( SwipeStartPoint.x - position.x );
		var y = Mathf.Abs( SwipeStartPoint.y - position.y );
		
		// Vertical check
		if( x == 0 || y / x >= Tan20 )
		{
			if( position.y > SwipeStartPoint.y )
				completedSwipeDirection |= TKSwipeDirection.Up;
			else
				completedSwipeDirection |= TKSwipeDirection.Down;
		}
		
		// Horizontal check
		if( y == 0 || x / y >= Tan20 )
		{
			if( position.x > SwipeStartPoint.x )
				completedSwipeDirection |= TKSwipeDirection.Right;
			else
				completedSwipeDirection |= TKSwipeDirection.Left;
		}

		return true;
	}
}
