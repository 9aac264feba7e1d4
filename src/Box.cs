using UnityEngine;

/// <summary>
/// One cube of a level: its object, its place in the grid (row, sub-row, column), its colour and
/// whether it is played.
/// </summary>
public class Box
{
	public GameObject	m_cube;
	public int			m_row;
	public int			m_subrow;
	public int			m_col;
	public int			m_type;
	public bool			m_bActive;
}
