/*
 * On Awake, builds a cutoff date from the inspector year, month and day, clamping the day to the
 * month's length (day 31 in April becomes 30). If today is on or after the cutoff, it quits and
 * stores a PlayerPrefs flag so that every later launch also quits.
 */
using UnityEngine;
using System;

public class DisableGame : MonoBehaviour {

	public DateTime date;
	[Range(2010,2080)]
	public int year;
	[Range(1,12)]
	public int month;
	[Range(1,31)]
	public int day;
	// Use this for initialization
	void Awake () {

		int maxDay = DateTime.DaysInMonth (year, month);
		if (day > maxDay) {
			day = maxDay;
		}
		print (DateTime.Compare (DateTime.Today, date));
		date = new DateTime (year, month, day);
		if (PlayerPrefs.GetInt ("Game_quit", 0) == 1) {
			print ("quit2");
			Application.Quit ();
		}

		if (DateTime.Compare (DateTime.Today, date) >= 0) {
			print ("quit");
			
			PlayerPrefs.SetInt ("Game_quit", 1);
			Application.Quit ();
		}
	}
}
