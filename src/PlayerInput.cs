using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named button, read with Input.GetButton(name). A press seen in Update stays "just pressed"
/// until a FixedUpdate has seen it; the FixedUpdate after that clears it.
/// </summary>
public class ButtonInput
{
    public bool m_IsPressed;
    public bool m_WasJustPressed;

    private string m_Name;
    private bool m_SeenInFixedUpdate;

    public ButtonInput(string _name)
    {
        m_Name = _name;
    }

    public void Update()
    {
        Read();
    }

    public void FixedUpdate()
    {
        if (m_SeenInFixedUpdate)
        {
            m_WasJustPressed = false;
        }
        Read();
        m_SeenInFixedUpdate = m_WasJustPressed;
    }

    private void Read()
    {
        bool pressed = Input.GetButton(m_Name);
        if (pressed && !m_IsPressed)
        {
            m_WasJustPressed = true;
            m_SeenInFixedUpdate = false;
        }
        m_IsPressed = pressed;
    }
}

/// <summary>
/// One named direction from two raw axes. Up/Down win over Left/Right on a diagonal.
/// </summary>
[System.Serializable]
public class DirectionInput
{
    public enum Direction
    {
        Neutral,
        Up,
        Down,
        Left,
        Right
    }

    public string m_Name;
    public string m_HorizontalAxis;
    public string m_VerticalAxis;

    [HideInInspector] public Vector2 m_Vector;
    [HideInInspector] public Direction m_Direction;

    public DirectionInput(string _name, string _horizontalAxis, string _verticalAxis)
    {
        m_Name = _name;
        m_HorizontalAxis = _horizontalAxis;
        m_VerticalAxis = _verticalAxis;
    }

    public void Update()
    {
        m_Vector = new Vector2(Input.GetAxisRaw(m_HorizontalAxis), Input.GetAxisRaw(m_VerticalAxis));
        if (m_Vector.magnitude < 0.5f)
        {
            m_Direction = Direction.Neutral;
        }
        else if (Mathf.Abs(m_Vector.y) >= Mathf.Abs(m_Vector.x))
        {
            m_Direction = m_Vector.y > 0 ? Direction.Up : Direction.Down;
        }
        else
        {
            m_Direction = m_Vector.x > 0 ? Direction.Right : Direction.Left;
        }
    }
}

/// <summary>
/// The scene's named inputs, read from the engine's Input every Update and fixed step.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    [SerializeField] private string[] m_ButtonNames = { "Jump", "Attack1", "Attack2", "Roll", "Swing", "Interact", "HealthPotion", "Throw" };
    [SerializeField] private DirectionInput[] m_DirectionInputs = { new DirectionInput("Move", "Horizontal", "Vertical") };

    private Dictionary<string, ButtonInput> m_Buttons = new Dictionary<string, ButtonInput>();
    private Dictionary<string, DirectionInput> m_Directions = new Dictionary<string, DirectionInput>();
    private float m_LastFixedTime = float.NegativeInfinity;

    private void Awake()
    {
        foreach (string buttonName in m_ButtonNames)
        {
            m_Buttons.Add(buttonName, new ButtonInput(buttonName));
        }
        foreach (DirectionInput direction in m_DirectionInputs)
        {
            m_Directions.Add(direction.m_Name, direction);
        }
    }

    private void Update()
    {
        foreach (ButtonInput button in m_Buttons.Values)
        {
            button.Update();
        }
        foreach (DirectionInput direction in m_Directions.Values)
        {
            direction.Update();
        }
    }

    /// <summary>
    /// The character controller also calls this at the start of its FixedUpdate, so its reads see
    /// this step's input; each fixed step is read only once.
    /// </summary>
    public void FixedUpdate()
    {
        if (m_LastFixedTime == Time.fixedTime)
        {
            return;
        }
        m_LastFixedTime = Time.fixedTime;

        foreach (ButtonInput button in m_Buttons.Values)
        {
            button.FixedUpdate();
        }
        foreach (DirectionInput direction in m_Directions.Values)
        {
            direction.Update();
        }
    }

    public ButtonInput GetButton(string _name)
    {
        return m_Buttons[_name];
    }

    public DirectionInput GetDirInput(string _name)
    {
        return m_Directions[_name];
    }

    public bool DoesInputExist(string _name)
    {
        return m_Buttons.ContainsKey(_name) || m_Directions.ContainsKey(_name);
    }
}
