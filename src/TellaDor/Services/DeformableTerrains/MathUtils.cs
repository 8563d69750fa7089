using System;
using UnityEngine;
using System.Collections.Generic;

namespace TellaDor.Services.DeformableTerrains
{
	public static class MathUtils
	{
		/// <summary>
		/// Action int is x, int is z, int is xNeighbour, int is zNeighbour and float is the change, for altering the grid
		/// val - initial value
		/// gridSize x and z 
		/// kernelSize 
		/// action - action for lambda
		/// x, z - initial grid and x and z pos
		/// xOff, zOff - local grid coordinates
		/// </summary>
		public static void ApplyBlurredValueToGrid(float val, int gridSizeX, int gridSizeZ, float[,] kernel, int kernelSize,
			Func<int, int, int, int, float, float> action, int x, int z, float xOff = 0, float zOff = 0)
		{
			int padding = (kernelSize - 2) / 2;
			float absXOff = Mathf.Abs(xOff);
			float absZOff = Mathf.Abs(zOff);
			// Only the interior is visited, so the zero border makes the neighbour reads at
			// kernelX - sign and kernelZ - signZ always in range.
			for (int kernelX = 1; kernelX < kernelSize - 1; kernelX++)
			{
				for (int kernelZ = 1; kernelZ < kernelSize - 1; kernelZ++)
				{
					
					int lookupOffsetX = kernelX - padding - 1;
					int lookupOffsetZ = kernelZ - padding - 1;
					int lookupSampleX = x + lookupOffsetX;
					int lookupSampleZ = z + lookupOffsetZ;

					if (lookupSampleX < gridSizeX && lookupSampleZ < gridSizeZ &&
					    lookupSampleX >= 0 && lookupSampleZ >= 0)
					{
						// d < 0 means we are closer to de 0 + index on the array
						int sign = xOff < 0 ? -1 : 1;
						int signZ = zOff < 0 ? -1 : 1;
					
						// A positive offset blends toward the lower kernel index and a negative
						// offset toward the higher one, weighted by the offset's magnitude.
						float left = kernel[kernelX, kernelZ] + absXOff * (kernel[kernelX - sign, kernelZ] - kernel[kernelX, kernelZ]);
						float right = kernel[kernelX, kernelZ - signZ] + absXOff * (kernel[kernelX - sign, kernelZ - signZ] - kernel[kernelX, kernelZ - signZ]);
						// The result is a bilinear blend of four kernel cells, scaled by val.
						float final = (left + absZOff * (right - left)) * val;

						action(x, z, lookupSampleX, lookupSampleZ, final);
					}
				}
			}
		}

		/// <summary>
		/// Calculates the neighbour sample to calculate, and the percentage (u,v) on the square it is going to be calculated
		/// </summary>
		public static void GetBilinealInterpolationInfo(DeformableTerrain terrain, float posX, float posZ,
			out int sampleX, out int sampleZ, out float u, out float v)
		{
			// The nearest sample is stepped back when it lies past the position, so (sampleX,
			// sampleZ) becomes the lower corner of the cell and u, v fall in 0..1. For example,
			// with size 1, a nearest sample at 3.0 and a position of 2.7, the result is the sample
			// one lower with u = 0.7.
			sampleX = terrain.GetNearestSampleX(posX);
			sampleZ = terrain.GetNearestSampleZ(posZ);
			float sampleSizeX = terrain.SampleSizeX;
			float sampleSizeZ = terrain.SampleSizeZ;
			Vector3 samplePos = terrain.GetPositionFromSample(sampleX, sampleZ, false, true);
			if (samplePos.x > posX)
			{
				sampleX--;
				samplePos.x -= sampleSizeX;
			}
			if (samplePos.z > posZ)
			{
				sampleZ--;
				samplePos.z -= sampleSizeZ;
			}

			u = (posX - samplePos.x) / sampleSizeX;
			v = (posZ - samplePos.z) / sampleSizeZ;

			// this means we are somewhere between the limits of the terrain, because we are looking for a neighbour
			// which means positive u and v, so we are on the edge of the terrain bounds
			if (sampleX < 0)
			{
				sampleX = 0;
				u = 0;
			}
			if (sampleZ < 0)
			{
				sampleZ = 0;
				v = 0;
			}
		}

		/// <summary>
		/// Sorts the list and leaves one copy of each value. An empty list is returned untouched.
		/// </summary>
		public static void RemoveDuplicatesAndSortList(List<int> list)
		{
			if (list.Count <= 0)
				return;

			// remove duplicates
			// sort the array
			// for each value in the list, check if the value is repeated again
			// if it is, put it at the end substituting the one that was repeated. repeat until no more repetitions

			list.Sort();

			int count = list.Count;
			int higherIndex = count - 1;

			// sample the last value -> check if there is any repetition between the last value and the higher index
			// if so, replace by higher index value and decrement higher index. Keep sampling the same value until it
			// is different from the last one

			int lastValueChecked = -1;
			int newValue = -1;
			// Walking down the sorted list, each duplicate is overwritten by the current tail
			// value and the tail shrinks. The dropped entries end up past higherIndex. For
			// example, [1,1,2,3,3] becomes [1,2,3].
			for (int i = higherIndex; i >= 0; i--)
			{
				newValue = list[i];
				if (newValue == lastValueChecked)
				{
					list[i] = list[higherIndex];
					higherIndex--;
				}
				else
				{
					lastValueChecked = newValue;
				}
			}

			// now remove the repeated indices at the end
			list.RemoveRange(higherIndex + 1, count - higherIndex - 1);
			// sort once again to regularize list
			list.Sort();
		}

		/// <summary>
		/// Only x and y are used. s is the signed area, and signS makes the tests independent of
		/// winding order. The strict comparisons put points on an edge outside the triangle.
		/// </summary>
		public static bool PointInTriangle(Vector3 p, Vector3 p0, Vector3 p1, Vector3 p2)
		{
			float s = 0.5f * (-p1.y * p2.x + p0.y * (-p1.x + p2.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y);
			int signS = s < 0 ? -1 : 1;
			float t1 = (p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y) * signS;
			float t2 = (p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y) * signS;
			return t1 > 0 && t2 > 0 && t1 + t2 < 2 * s * signS;
		}

		/// <summary>
		/// Read on http://stackoverflow.com/questions/328107/how-can-you-determine-a-point-is-between-two-other-points-on-a-line-segment
		/// </summary>
		public static bool PointInSquare(Vector3 M, Vector3 A, Vector3 B, Vector3 C)
		{
			Vector3 AM = M - A;
			Vector3 AB = B - A;
			Vector3 AC = C - A;
			float abScalar = Vector3.Dot(AM, AB);
			float acScalar = Vector3.Dot(AM, AC);
			if (abScalar < 0 || abScalar > Vector3.Dot(AB, AB))
			{
				return false;
			}
			if (acScalar < 0 || acScalar > Vector3.Dot(AC, AC))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each component is compared separately with Mathf.Approximately, not by distance.
		/// </summary>
		public static bool AreSimilarVectors(Vector3 a, Vector3 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
		}

		/// <summary>
		/// Returns a 5x5 kernel for gaussian blurring
		/// </summary>
		public static float[,] CreateGaussianKernel(int kernelSize = 5)
		{
			// kernelSize gets +2 because it will be a layer of 0s around the matrix for not needing extra if checks
			kernelSize = kernelSize + 2;
			if (kernelSize != 7)
				throw new ArgumentException("Kernel size must be 5. Not implemented with other options");
			float[,] result = new float[kernelSize, kernelSize];
			// Enough precision for 5x5 kernel
			result[0, 0] = 0f;
			result[1, 0] = 0f;
			result[2, 0] = 0f;
			result[3, 0] = 0f;
			result[4, 0] = 0f;
			result[5, 0] = 0f;
			result[6, 0] = 0f;

			result[0, 1] = 0f;
			result[1, 1] = 0.0036630037f;
			result[2, 1] = 0.014652015f;
			result[3, 1] = 0.025641026f;
			result[4, 1] = 0.014652015f;
			result[5, 1] = 0.0036630037f;
			result[6, 1] = 0f;

			result[0, 2] = 0f;
			result[1, 2] = 0.014652015f;
			result[2, 2] = 0.05860806f;
			result[3, 2] = 0.0952381f;
			result[4, 2] = 0.05860806f;
			result[5, 2] = 0.014652015f;
			result[6, 2] = 0f;

			result[0, 3] = 0f;
			result[1, 3] = 0.025641026f;
			result[2, 3] = 0.0952381f;
			result[3, 3] = 0.15018316f;
			result[4, 3] = 0.0952381f;
			result[5, 3] = 0.025641026f;
			result[6, 3] = 0f;

			result[0, 4] = 0f;
			result[1, 4] = 0.014652015f;
			result[2, 4] = 0.05860806f;
			result[3, 4] = 0.0952381f;
			result[4, 4] = 0.05860806f;
			result[5, 4] = 0.014652015f;
			result[6, 4] = 0f;

			result[0, 5] = 0f;
			result[1, 5] = 0.0036630037f;
			result[2, 5] = 0.014652015f;
			result[3, 5] = 0.025641026f;
			result[4, 5] = 0.014652015f;
			result[5, 5] = 0.0036630037f;
			result[6, 5] = 0f;

			result[0, 6] = 0f;
			result[1, 6] = 0f;
			result[2, 6] = 0f;
			result[3, 6] = 0f;
			result[4, 6] = 0f;
			result[5, 6] = 0f;
			result[6, 6] = 0f;
			return result;
		}
	}
}
