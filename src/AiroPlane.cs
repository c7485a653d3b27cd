/*
 * Plain data holders with public fields and no behaviour of their own: one groups a plane's
 * object, type, point list, speeds, scale, health-bar object, health values and blink timing; the
 * other groups a coin object, its end point and an animation start time.
 */
using UnityEngine;
using System.Collections;

internal class AiroPlane
{
    public GameObject           m_planeGO;
    public AiroPlaneType        m_type;
    public ArrayList            m_points = new ArrayList();
    public float                m_speed = 2.5f;

    public float                m_normalSpeed = 0.4f;

    public bool                 m_bAutoMove = true;

    public float                m_enteredCheckpoint1Time;

    public Vector3              m_localScale;
    public GameObject           m_healthBar;
    /// <summary>
    /// Both health values start at zero, so they must be set before any health ratio is worked out
    /// from them.
    /// </summary>
    public float                m_fullHealth = 0;
    public float                m_currentHealth = 0;

    public bool                 m_bEnteredArea;
    public float                m_lastBlinkOnTime = 0;
}

internal class Coin
{
    public GameObject           m_goldCoin;
    public Vector3              m_endPoint;
    public float                m_animationStartTime;
}
