/*
 * Menu that uses only the base open and close behaviour.
 */
using UnityEngine;

public class MenuJoin : Menu {
}
