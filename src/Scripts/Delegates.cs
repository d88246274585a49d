/*
 * Declares a parameterless, void-returning delegate type, usable for simple callbacks.
 */
using UnityEngine;

delegate void	simpleCallback ();
