/*
 * Slides material downhill from a DeformableTerrain sample to neighbours that are too steep below
 * it. ErodeSample checks the eight neighbours, sums the height drops where the slope angle exceeds
 * the threshold, and marks those cells in downhillSamples. ErodeToNeighbours then splits that
 * amount by a fixed 3x3 weight kernel over the marked cells only. The centre is lowered by what
 * the neighbour calls return, so the shared downhillSamples matrix must be filled by ErodeSample
 * right before ErodeToNeighbours reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
public class Eroder
{
  private DeformableTerrain _terrain;

  private int _nSamplesX;
  private int _nSamplesZ;

  private float _timeCounter;
  /// <summary>
  /// Angle in degrees that a drop must exceed before material moves.
  /// </summary>
  private int _slopeThreshold;
  /// <summary>
  /// Scales the summed height drop before it is handed out.
  /// </summary>
  private float _compressionRatio;

  /// <summary>
  /// Share of the eroded amount for each neighbour, indexed by offset + 1 from the centre; the
  /// centre cell stays 0.
  /// </summary>
  private float[,] weightKernel = new float[3, 3];
  private bool[,] downhillSamples = new bool[3, 3];

  public Eroder(DeformableTerrain terrain, int slope, float compressionRatio)
  {
    _terrain = terrain;
    _slopeThreshold = slope;
    _compressionRatio = compressionRatio;

    // Diagonals weigh √2/2 of a straight neighbour and the eight weights sum to 1: total ≈ 6.828,
    // corner ≈ 0.1036, straight ≈ 0.1464.
    float s2i = Mathf.Sqrt(2) / 2;
    float weightTotal = 4 * s2i + 4;
    float cornerWeight = s2i / weightTotal;
    float straightWeight = 1f / weightTotal;

    weightKernel[0, 0] = cornerWeight;
    weightKernel[2, 0] = cornerWeight;
    weightKernel[0, 2] = cornerWeight;
    weightKernel[2, 2] = cornerWeight;

    weightKernel[0, 1] = straightWeight;
    weightKernel[1, 0] = straightWeight;
    weightKernel[1, 2] = straightWeight;
    weightKernel[2, 1] = straightWeight;

    _nSamplesX = _terrain.NumSamplesX;
    _nSamplesZ = _terrain.NumSamplesZ;
  }

  /// <summary>
  /// Samples that are under a modifier or still interpolating are left untouched this pass.
  /// </summary>
  public void ErodeTerrain(List<DeformableTerrain.Sample> samples)
  {
    foreach (DeformableTerrain.Sample sample in samples)
    {
      if (_terrain.GetSampleStatus(sample.x, sample.z, DeformableTerrain.SampleStatus.UnderModifier)
        || _terrain.GetSampleStatus(sample.x, sample.z, DeformableTerrain.SampleStatus.Interpolating))
      {
        continue;
      }
      ErodeSample(sample.x, sample.z);
    }
  }

  public void ErodeSample(int sampleX, int sampleZ)
  {
    bool isEroding;
    float heightCenter;
    float partialMaterialToErode;
    float volumeToErode;
    float height;

    isEroding = false;
    volumeToErode = 0;

    heightCenter = _terrain.GetHeight(sampleX, sampleZ);

    for (int i = sampleX - 1; i <= sampleX + 1; ++i)
    {
      for (int j = sampleZ - 1; j <= sampleZ + 1; ++j)
      {
        // Maps the neighbour's grid index to 0..2, e.g. i = sampleX - 1 gives 0.
        int sampleMatrixInd_i = -sampleX + 1 + i;
        int sampleMatrixInd_j = -sampleZ + 1 + j;

        // Every cell is cleared before any skip, so out-of-range cells and the centre are never
        // left marked from an earlier sample.
        downhillSamples[sampleMatrixInd_i, sampleMatrixInd_j] = false;
        if (i == sampleX && j == sampleZ) // Do not erode yourself
        {
          continue;
        }
        if (i >= _terrain.NumSamplesX || i < 0 || j >= _terrain.NumSamplesZ || j < 0)
        {
          continue;
        }

        // A neighbour is diagonal when both of its indices differ from the centre's.
        partialMaterialToErode = GetVolumeToErodeBetweenSamples(heightCenter, i, j, i != sampleX && j != sampleZ);
        if (partialMaterialToErode <= 0)
        {
          continue;
        }

        volumeToErode += partialMaterialToErode;
        isEroding = true;
        downhillSamples[sampleMatrixInd_i, sampleMatrixInd_j] = true;
      }
    }

    volumeToErode *= _compressionRatio;
    // Nothing moves when no neighbour passed the slope test or the scaled amount is not positive.
    if (!isEroding || volumeToErode <= 0)
    {
      return;
    }

    volumeToErode = ErodeToNeighbours(sampleX, sampleZ, volumeToErode);

    // The centre loses the sum the neighbours actually took, not the requested amount.
    height = -volumeToErode;
    _terrain.SetTargetHeightOffset(sampleX, sampleZ, height);
  }

  /// <summary>
  /// Returns the height drop to one neighbour, or 0 when that neighbour is level, higher or not
  /// steep enough.
  /// </summary>
  private float GetVolumeToErodeBetweenSamples(float currentHeight, int x, int z, bool isDiagonal)
  {
    float heightDifference = currentHeight - _terrain.GetHeight(x, z);

    if (heightDifference <= 0) // from 0, this would not work nevertheless
    {
      return 0f;
    }

    // The run is SampleSizeX, or its diagonal for a diagonal neighbour.
    float slope = Mathf.Rad2Deg * Mathf.Atan(heightDifference * _terrain.MaxSizeY / (_terrain.SampleSizeX * (isDiagonal ? Mathf.Sqrt(2f) : 1f)));

    // Example: a drop of 0.01 with MaxSizeY 100 and SampleSizeX 1 gives 45° straight but about
    // 35.3° diagonally, so a threshold of 40 lets only the straight neighbour erode.
    if (slope <= _slopeThreshold)
    {
      return 0f;
    }

    return heightDifference;
  }


  /// <summary>
  /// Only neighbours marked downhill get their kernel share, so when fewer than eight are marked,
  /// the weights used sum to less than 1.
  /// </summary>
  private float ErodeToNeighbours(int sampleX, int sampleZ, float volumeToErode)
  {
    float erodedMaterial = 0f;

    for (int i = sampleX - 1; i <= sampleX + 1; ++i)
    {
      for (int j = sampleZ - 1; j <= sampleZ + 1; ++j)
      {
        // Do not erode yourself
        if (i == sampleX && j == sampleZ)
        {
          continue;
        }

        int sampleMatrixInd_i = -sampleX + 1 + i;
        int sampleMatrixInd_j = -sampleZ + 1 + j;
        if (!downhillSamples[sampleMatrixInd_i, sampleMatrixInd_j])
        {
          continue;
        }

        float newVolumeToErode = volumeToErode * weightKernel[sampleMatrixInd_i, sampleMatrixInd_j];

        // Each neighbour's change is counted by the value SetTargetHeightOffset returns for it.
        newVolumeToErode = _terrain.SetTargetHeightOffset(i, j, newVolumeToErode);
        erodedMaterial += newVolumeToErode;
      }
    }

    return erodedMaterial;
  }
}
}
