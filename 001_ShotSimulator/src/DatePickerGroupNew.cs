using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Year, month and day picker. Enter reports the date through onEnter and closes the picker's
/// canvas; Close only closes it.
/// </summary>
public class DatePickerGroupNew : MonoBehaviour
{
    [SerializeField] private Text yearText;
    [SerializeField] private Text monthText;
    [SerializeField] private Text dayText;
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnEnter;

    public event Action<DatePickerGroupNew> onEnter;

    private DateTime _selectDate = new DateTime(2000, 1, 1);

    void Start()
    {
        btnClose.onClick.AddListener(() => Destroy(GetComponentInParent<Canvas>().gameObject));
        btnEnter.onClick.AddListener(() =>
        {
            Destroy(GetComponentInParent<Canvas>().gameObject);
            onEnter?.Invoke(this);
        });
        Refresh();
    }

    public void ChangeYear(int step)
    {
        SetDate(_selectDate.AddYears(step));
    }

    public void ChangeMonth(int step)
    {
        SetDate(_selectDate.AddMonths(step));
    }

    public void ChangeDay(int step)
    {
        SetDate(_selectDate.AddDays(step));
    }

    /// <summary>
    /// The chosen date as yyyy-MM-dd.
    /// </summary>
    public string GetSelectDateStr()
    {
        return _selectDate.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Birthdays lie between 1900 and today.
    /// </summary>
    private void SetDate(DateTime date)
    {
        if (date.Year < 1900 || date > DateTime.Today)
        {
            return;
        }
        _selectDate = date;
        Refresh();
    }

    private void Refresh()
    {
        yearText.text = _selectDate.Year.ToString();
        monthText.text = _selectDate.Month.ToString();
        dayText.text = _selectDate.Day.ToString();
    }
}
