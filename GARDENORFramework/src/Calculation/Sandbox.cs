/*
 * Builds and drives a test harness for a calculation pipeline: the designer view model holds the
 * elements, and the commands run them against user-supplied inputs and show the results.
 * ResetInputVMsAndBuckets rebuilds the Inputs list from the designer's initial-input elements. It
 * also creates a new CalculationManager whose bucket groups are laid out on a grid by
 * DetermineBucketRowAndColumn. ProcessPipelineCommand gathers each input's data into an expando
 * keyed by output binding and runs the manager against the shared cache, EventNumber and
 * resultCollectionID. ClearPipelineCommand empties that cache and starts a new result collection.
 * CalculationManagerViewModel is assigned only in ResetInputVMsAndBuckets, so the commands that
 * use it rely on that method having run first.
 */
using System;
using Prism.Commands;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Windows;

using GARDENOR.Math.Pipelined;

using GARDENOR.Math.DataTypes;

using GARDENOR.Framework.Calculation.Designer;

using GARDENOR.Framework.Extensions;
using System.Collections.Generic;
using GARDENOR.Math.Pipelined.Elements.Output;

namespace GARDENOR.Framework.Calculation
	{
	public class Sandbox : INotifyPropertyChangedBase
		{
		/// <summary>
		/// Replaced as a whole on each ResetInputVMsAndBuckets, never mutated in place here.
		/// </summary>
		CalculationManagerViewModel calculationManagerViewModel;

		public Sandbox()
			{
			PipelineDesignerVM = new PipelineDesignerVM();
			}

		public PipelineDesignerVM PipelineDesignerVM { get; private set; }
		public CalculationManagerViewModel CalculationManagerViewModel
			{
			get
				{
				return calculationManagerViewModel;
				}
			private set
				{
				SetValue(ref calculationManagerViewModel, value, nameof(CalculationManagerViewModel));
				}
			}

		/// <summary>
		/// Results cache shared by every run. It survives ResetInputVMsAndBuckets, so a rebuilt
		/// manager view model is shown the existing results; only ClearPipelineCommand empties it.
		/// </summary>
		ExpandoObject cache = new ExpandoObject();

		/// <summary>
		/// Passed to every run and incremented by each clear, so results produced before and after
		/// a clear carry different IDs.
		/// </summary>
		int resultCollectionID = 1;

		int eventNumber = 1;
		public int EventNumber
			{
			get
				{
				return eventNumber;
				}
			set
				{
				// Clamps to at least 1, so setting 0 or -5 stores 1.
				int val = System.Math.Max(value, 1);
				SetValue(ref eventNumber, val, nameof(EventNumber));
				}
			}

		public string GeneratedXML { get; set; }

		RangeObservableCollection<SandboxInputData> inputs = new RangeObservableCollection<SandboxInputData>();
		public System.Collections.ObjectModel.ObservableCollection<SandboxInputData> Inputs
			{
			get
				{
				return inputs;
				}
			}

		bool showImportWaveformFromClipboardDialog = false;
		public bool ShowImportWaveformFromClipboardDialog
			{
			get
				{
				return showImportWaveformFromClipboardDialog;
				}
			set
				{
				SetValue(ref showImportWaveformFromClipboardDialog, value, nameof(ShowImportWaveformFromClipboardDialog));
				}
			}

		/// <summary>
		/// Must be set before PasteWaveformFromClipboardCommand runs; that command writes the
		/// parsed waveform into it and then sets it back to null.
		/// </summary>
		public SandboxInputData SandboxInputDataWaitingForWaveform { get; set; }

		string importWaveformFromClipboardString;
		public string ImportWaveformFromClipboardString
			{
			get
				{
				return importWaveformFromClipboardString;
				}
			set
				{
				SetValue(ref importWaveformFromClipboardString, value, nameof(ImportWaveformFromClipboardString));
				}
			}

		DelegateCommand autoArrangeElementsCommand;
		public DelegateCommand AutoArrangeElementsCommand
			{
			get
				{
				if ( autoArrangeElementsCommand == null )
					{
					autoArrangeElementsCommand = new DelegateCommand(
						() =>
							{
								PipelineDesignerVM.AutoArrangeElements();
							}
						);
					}

				return autoArrangeElementsCommand;
				}
			}

		DelegateCommand generateXMLCommand;
		public DelegateCommand GenerateXMLCommand
			{
			get
				{
				if ( generateXMLCommand == null )
					{
					generateXMLCommand = new DelegateCommand(
						() =>
							{
								// GeneratedXML is an auto-property with no notification of its
								// own, so the change is raised here for bindings to refresh.
								GeneratedXML = PipelineDesignerVM.GenerateXMLString();
								OnPropertyChanged(nameof(GeneratedXML));
							}
						);
					}

				return generateXMLCommand;
				}
			}

		DelegateCommand importXMLCommand;
		public DelegateCommand ImportXMLCommand
			{
			get
				{
				if ( importXMLCommand == null )
					{
					importXMLCommand = new DelegateCommand(
						() =>
							{
								try
									{
									// Reads back whatever text is in GeneratedXML, so edits made
									// to that text are imported. A failure is reported in a
									// message box and the command ends.
									PipelineDesignerVM.ImportXMLString(GeneratedXML);
									}
								catch ( Exception ex )
									{
									MessageBox.Show("An exception occurred while importing: " + ex.ToString(), "Exception While Importing");
									return;
									}

							}
						);
					}

				return importXMLCommand;
				}
			}

		DelegateCommand clearPipelineCommand;
		public DelegateCommand ClearPipelineCommand
			{
			get
				{
				if ( clearPipelineCommand == null )
					{
					clearPipelineCommand = new DelegateCommand(
						() =>
							{
								// Restarts numbering at 1 and bumps the collection ID. The cache
								// is emptied through the ICollection interface, the one way
								// ExpandoObject exposes Clear. It is then seeded with EventNumber
								// 0 and the new ID before the manager view model receives the
								// snapshot and refreshes.
								EventNumber = 1;
								resultCollectionID++;
								((ICollection<KeyValuePair<string, object>>)cache).Clear();
								cache.SetExpandoObjectValue("EventNumber", 0);
								cache.SetExpandoObjectValue("ResultCollectionID", resultCollectionID);
								CalculationManagerViewModel.SetCurrentCacheSnapshot(cache);
								try
									{
									CalculationManagerViewModel.UITick();
									}
								catch(Exception ex)
									{
									MessageBox.Show("Error while UITick: " + ex.ToString());
									}
							}
						);
					}

				return clearPipelineCommand;
				}
			}

		DelegateCommand pasteWaveformFromClipboardCommand;
		public DelegateCommand PasteWaveformFromClipboardCommand
			{
			get
				{
				if ( pasteWaveformFromClipboardCommand == null )
					{
					pasteWaveformFromClipboardCommand = new DelegateCommand(
						() =>
							{
								// The old waveform is dropped first, so the input ends with either
								// the newly parsed data or null.
								SandboxInputDataWaitingForWaveform.WaveformData = null;

								IEnumerable<string> lines = ImportWaveformFromClipboardString.SplitLines();
								List<IEnumerable<string>> lineWords = new List<IEnumerable<string>>();

								foreach ( string line in lines )
									{
									// Lines without the delimiters are skipped entirely.
									if ( line.HasGARDENORDelimiters() )
										lineWords.Add(line.SplitGARDENORDeliminatedString());
									}

								List<Tuple<double, double>> values = new List<Tuple<double, double>>();

								// A point is kept only when its line splits into exactly two words
								// that both parse with double.TryParse. For example, words "1.5"
								// and "2" give (1.5, 2.0), while a line with three words, or with
								// one that doesn't parse, is ignored.
								foreach ( List<string> pair in lineWords )
									{
									if ( pair.Count == 2 )
										{
										double x = 0.0;
										double y = 0.0;

										if ( double.TryParse(pair[0], out x) &&
											 double.TryParse(pair[1], out y)
											)
											{
											values.Add(new Tuple<double, double>(x, y));
											continue;
											}
										}
									}

								// An empty result leaves the input with null data and a
								// description saying no points were found.
								if ( values.Count > 0 )
									{
									SandboxInputDataWaitingForWaveform.WaveformData = new Waveform(values);
									SandboxInputDataWaitingForWaveform.WaveformDescription = "Waveform from clipbrd w " + values.Count + " pts";
									}
								else
									{
									SandboxInputDataWaitingForWaveform.WaveformData = null;
									SandboxInputDataWaitingForWaveform.WaveformDescription = "[NULL] No valid DataPoints on clipboard";
									}

								// Runs whatever the outcome: it clears the pasted text, closes the
								// dialog and releases the pending input.
								ImportWaveformFromClipboardString = string.Empty;
								ShowImportWaveformFromClipboardDialog = false;
								SandboxInputDataWaitingForWaveform = null;
							}
						);
					}

				return pasteWaveformFromClipboardCommand;
				}
			}

		DelegateCommand processPipelineCommand;
		public DelegateCommand ProcessPipelineCommand
			{
			get
				{
				if ( processPipelineCommand == null )
					{
					processPipelineCommand = new DelegateCommand(
						() =>
							{
								// Inputs whose RetrieveInputData returns null are left out of the
								// expando, so the pipeline sees no value under their binding.
								ExpandoObject rawDataBindingExpando = new ExpandoObject();
								foreach ( SandboxInputData input in Inputs )
									{
									object data = input.RetrieveInputData();

									if ( data != null )
										{
										rawDataBindingExpando.SetExpandoObjectValue(input.InitialInputVM.OutputBinding, data);
										}
									}

								try
									{
									// An exception here is only reported. The snapshot, the UI
									// refresh and the EventNumber increment still run, so a failed
									// run also uses up an event number.
									CalculationManagerViewModel.CalculationManager.ExecutePipelineUsingRawDataThenCache(
										rawDataBindingExpando, cache, EventNumber, resultCollectionID
										);
									}
								catch ( Exception ex )
									{
									MessageBox.Show("An unexpected error happened while processing the Pipeline: " + ex.ToString());
									}

								CalculationManagerViewModel.SetCurrentCacheSnapshot(cache);

								try
									{
									CalculationManagerViewModel.UITick();
									}
								catch ( Exception ex )
									{
									MessageBox.Show("Error while UITick: " + ex.ToString());
									}

								// Each run advances the event number, so consecutive runs are
								// recorded as separate events.
								EventNumber++;
							}
						);
					}

				return processPipelineCommand;
				}
			}


		DelegateCommand processPipelineMultipleTimesCommand;
		public DelegateCommand ProcessPipelineMultipleTimesCommand
			{
			get
				{
				if ( processPipelineMultipleTimesCommand == null )
					{
					processPipelineMultipleTimesCommand = new DelegateCommand(
						() =>
							{
								// Runs the single-run command 100 times in a row on the calling
								// thread and reports total, average, shortest and longest times.
								// Any message box raised by a run blocks, and its time counts
								// toward that cycle.
								int numberToExecute = 100;

								Dictionary<int, TimeSpan> executionTimes = new Dictionary<int, TimeSpan>();

								Stopwatch swEntireTime = Stopwatch.StartNew();
								Stopwatch swOneCycleTime = new Stopwatch();

								for ( int i = 0 ; i < numberToExecute ; ++i )
									{
									swOneCycleTime.Start();

									// Captured before the run because the run increments
									// EventNumber. Each key is therefore distinct and names the
									// event that cycle processed.
									int evtNum = EventNumber;

									ProcessPipelineCommand.Execute();

									swOneCycleTime.Stop();
									executionTimes[evtNum] = swOneCycleTime.Elapsed;
									swOneCycleTime.Reset();
									}

								swEntireTime.Stop();
								// The dictionary has one entry per cycle, so it is never empty
								// here. A linear scan then finds the minimum and maximum.
								var shortestCycle = executionTimes.First();
								var longestCycle = executionTimes.First();
								foreach ( var kvp in executionTimes )
									{
									if ( shortestCycle.Value > kvp.Value )
										shortestCycle = kvp;

									if ( longestCycle.Value < kvp.Value )
										longestCycle = kvp;
									}

								// The average is total wall time divided by the number of cycles,
								// so it includes loop overhead. For example, 2 s over 100 cycles
								// gives 20 ms.
								var avgCycleTime = TimeSpan.FromTicks(swEntireTime.Elapsed.Ticks / executionTimes.Count);

								StringBuilder sb = new StringBuilder();

								sb.Append("Completed processing ");
								sb.Append(numberToExecute);
								sb.Append(" cycles.  Total time: ");
								sb.Append(swEntireTime.Elapsed);

								sb.Append(", Avg time: ");
								sb.Append(avgCycleTime);
								sb.Append(", Shortest: ");
								sb.Append(shortestCycle.Key);
								sb.Append(" (");
								sb.Append(shortestCycle.Value);
								sb.Append("), Longest: ");
								sb.Append(longestCycle.Key);
								sb.Append(" (");
								sb.Append(longestCycle.Value);
								sb.Append(")");

								MessageBox.Show(sb.ToString());
							}
						);
					}

				return processPipelineMultipleTimesCommand;
				}
			}

		/// <summary>
		/// Rebuilds both the input list and the whole results layout from the designer's current
		/// elements. It must be called again after the pipeline changes for new inputs and outputs
		/// to appear.
		/// </summary>
		public void ResetInputVMsAndBuckets()
			{
			List<SandboxInputData> newInputList = new List<SandboxInputData>();
			foreach ( ElementBaseVM vm in PipelineDesignerVM.ElementVMs )
				{
				if ( vm is InitialInputVM )
					{
					var iivm = vm as InitialInputVM;
					// Matching on Guid keeps an existing SandboxInputData, and the data already
					// loaded into it, for an input that still exists; only its view model
					// reference is refreshed. Inputs whose element was removed are not carried
					// over.
					SandboxInputData existingSandboxRawDataInput = Inputs.FirstOrDefault(o => o.InitialInputVM.Guid == iivm.Guid);

					if ( existingSandboxRawDataInput == null )
						newInputList.Add(new SandboxInputData(iivm, this));

					if ( existingSandboxRawDataInput != null )
						{
						existingSandboxRawDataInput.InitialInputVM = iivm;
						newInputList.Add(existingSandboxRawDataInput);
						}
					}
				}

			// Inputs are listed in order of their output binding name.
			newInputList.Sort((sivm1, sivm2) => sivm1.InitialInputVM.OutputBinding.CompareTo(sivm2.InitialInputVM.OutputBinding));

			inputs.SuppressNotification = true;
			inputs.Clear();
			inputs.AddRange(newInputList);
			inputs.SuppressNotification = false;

			// Now add Buckets & OutputParameters for each output element created
			var elements = PipelineDesignerVM.ElementVMs.Where(evm => evm is ElementVM).Select(evm => (evm as ElementVM).Element);

			// A fresh manager is built on every reset and holds the element of every ElementVM.
			// The earlier manager is discarded with its view model.
			var cmgr = new CalculationManager();
			foreach ( var element in elements )
				{
				cmgr.AddElement(element);
				}

			// Curve, DataPoint and Waveform outputs each get their own bucket group. Bool, double
			// and string outputs share one "Values" group. Outputs of any other type fall into
			// neither list and get no bucket.
			var outputElements = elements.Where(element => element is OutputElement<Curve> || element is OutputElement<DataPoint> || element is OutputElement<Waveform>).Select(element => element as OutputElementBase).ToList();
			var valueElements = elements.Where(element => element is OutputElement<bool> || element is OutputElement<double> || element is OutputElement<string>).Select(element => element as OutputElementBase).ToList();

			// The number of grid slots needed. For example, 2 curve outputs plus 3 double outputs
			// take 2 + 1 = 3 slots.
			int outputElementCount = outputElements.Count;

			if ( valueElements.Count > 0 )
				outputElementCount++; // have value history bucket, so incr the item count we need to account for

			if ( valueElements.Count > 0 )
				{
				valueElements.Sort((so1, so2) => so1.Output.Binding.CompareTo(so2.Output.Binding));

				// The slot index is the number of groups already on the manager. When present, the
				// Values group is added before the others.
				Tuple<int, int> rowAndColumn = DetermineBucketRowAndColumn(cmgr.BucketGroups.Count, outputElementCount);

				BucketGroup bucketGroup = new BucketGroup()
					{
					Row = rowAndColumn.Item1,
					Column = rowAndColumn.Item2,
					Name = "Values"
					};

				ValueHistoryBucket vhBucket = new ValueHistoryBucket() { Name = "Values" };
				bucketGroup.AddBucket(vhBucket);

				foreach ( OutputElementBase valueElement in valueElements )
					{
					vhBucket.AddOutput(
						new OutputParameters()
							{
							Name = valueElement.Output.Binding,
							OutputType = valueElement.GetOutputType().AssemblyQualifiedName,
							ContextName = "Sandbox"
							});
					}

				cmgr.AddBucketGroup(bucketGroup);
				}

			// Sorting by binding makes the grid order follow the binding names.
			outputElements.Sort((so1, so2) => so1.Output.Binding.CompareTo(so2.Output.Binding));

			foreach ( OutputElementBase outputElement in outputElements )
				{
				// Uses the same slot count as the Values group, so every group gets a distinct
				// cell in one shared grid.
				Tuple<int, int> rowAndColumn = DetermineBucketRowAndColumn(cmgr.BucketGroups.Count, outputElementCount);

				Bucket bucket = null;
				// Chooses the bucket type from the output's element type. Curve and waveform
				// buckets hide their secondary axes, and the waveform's primary X axis is
				// frame-relative.
				if ( outputElement is OutputElement<Curve> )
					{
					var curveHistoryBucket = new CurveHistoryBucket();
					curveHistoryBucket.SecondaryXAxis.IsVisible = false;
					curveHistoryBucket.SecondaryYAxis.IsVisible = false;
					bucket = curveHistoryBucket;
					}
				else if ( outputElement is OutputElement<DataPoint> )
					{
					bucket = new DataPointHistoryBucket();
					}
				else if ( outputElement is OutputElement<Waveform> )
					{
					WaveformHistoryBucket waveformHistoryBucket = new WaveformHistoryBucket();
					waveformHistoryBucket.PrimaryXAxis.AxisType = AxisType.FrameRelative;
					waveformHistoryBucket.SecondaryXAxis.IsVisible = false;
					waveformHistoryBucket.SecondaryYAxis.IsVisible = false;
					bucket = waveformHistoryBucket;
					}
				else
					throw new NotImplementedException("Auto-creating a Bucket for this type hasn't been implemented yet: " + outputElement.GetOutputType().AssemblyQualifiedName);


				BucketGroup bucketGroup = new BucketGroup();
				bucketGroup.Row = rowAndColumn.Item1;
				bucketGroup.Column = rowAndColumn.Item2;
				bucketGroup.AddBucket(bucket);
				// The bucket and its single output both take the element's binding as their name,
				// and the output is plotted on the primary axes.
				bucket.Name = outputElement.Output.Binding;

				bucket.AddOutput(
					new OutputParameters()
						{
						Name = outputElement.Output.Binding,
						OutputType = outputElement.GetOutputType().AssemblyQualifiedName,
						ContextName = "Sandbox",
						XAxisRank = AxisRank.Primary,
						YAxisRank = AxisRank.Primary
						});

				cmgr.AddBucketGroup(bucketGroup);
				}

			// The property setter raises change notification for the new view model. It then
			// receives the current cache so existing results show at once.
			CalculationManagerViewModel = new CalculationManagerViewModel(cmgr);
			CalculationManagerViewModel.SetCurrentCacheSnapshot(cache);

			try
				{
				CalculationManagerViewModel.UITick();
				}
			catch ( Exception ex )
				{
				MessageBox.Show("Error while UITick: " + ex.ToString());
				}
			}

		/// <summary>
		/// Maps a zero-based slot to a row-major cell of the grid chosen for bucketCount. For
		/// example, count 5 gives a 2x3 grid, and slot 4 lands at row 1, column 1.
		/// </summary>
		static private Tuple<int, int> DetermineBucketRowAndColumn(int bucketOrder, int bucketCount)
			{
			if ( bucketOrder < 0 )
				throw new ArgumentOutOfRangeException("bucketOrder cannot be less than 0: " + bucketOrder);

			if ( bucketOrder >= bucketCount )
				{
				throw new ArgumentOutOfRangeException("bucketOrder cannot be greater/equal to the bucketCount: " + bucketCount);
				}

			Tuple<int, int> rowsColumns = DetermineRowAndColumnCount(bucketCount);
			int r = rowsColumns.Item1;
			int c = rowsColumns.Item2;

			int rowColCounter = 0;
			for ( int row = 0 ; row < r ; ++row )
				{
				for ( int col = 0 ; col < c ; ++col )
					{
					if ( rowColCounter == bucketOrder )
						{
						return new Tuple<int, int>(row, col);
						}
					++rowColCounter;
					}
				}

			// Reached only when bucketCount exceeds 100, the largest grid (10x10), and the slot
			// index is 100 or more; such slots all share cell (0, 0).
			return new Tuple<int, int>(0, 0);
			}

		/// <summary>
		/// Chooses the smallest grid from a fixed table, with each later test overriding the
		/// earlier ones: 1 gives 1x1, 2 gives 1x2, 3–4 give 2x2, 5–6 give 2x3, 7–9 give 3x3, 10–12
		/// give 3x4, 13–15 give 3x5, 16–20 give 4x5, 21–24 give 4x6, 25–30 give 5x6, and more than
		/// 30 gives 10x10. Counts of 0 or below fall through to 1x1.
		/// </summary>
		static private Tuple<int, int> DetermineRowAndColumnCount(int bucketCount)
			{
			int r = 1;
			int c = 1;

			if ( bucketCount > 1 )
				{
				r = 1;
				c = 2;
				}

			if ( bucketCount > 2 )
				{
				r = 2;
				c = 2;
				}

			if ( bucketCount > 4 )
				{
				r = 2;
				c = 3;
				}

			if ( bucketCount > 6 )
				{
				r = 3;
				c = 3;
				}

			if ( bucketCount > 9 )
				{
				r = 3;
				c = 4;
				}

			if ( bucketCount > 12 )
				{
				r = 3;
				c = 5;
				}

			if ( bucketCount > 15 )
				{
				r = 4;
				c = 5;
				}

			if ( bucketCount > 20 )
				{
				r = 4;
				c = 6;
				}

			if ( bucketCount > 24 )
				{
				r = 5;
				c = 6;
				}

			if ( bucketCount > 30 )
				{
				r = 10;
				c = 10;
				}

			return new Tuple<int, int>(r, c);
			}

		}
	}
