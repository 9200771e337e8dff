/*
 * Keeps an in-memory list of scheduled app tasks sorted by execution date and, while started,
 * checks only the earliest one every 30 seconds. When that task is due and not already executing,
 * its stored status decides what happens: Executed removes it everywhere, and any status other
 * than Executing hands it to a single-thread STA task. That task may ask the user through
 * ShowAppTaskDialogRequest and then executes, cancels or reschedules the task. AddTask, RemoveTask
 * and UpdateTask change the list and raise the DataOperationsManager events themselves, while
 * Save, Update and Delete change only the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Utils
{
	public class AppTaskManager : InMemoryOperationProvider
	{
		/// <summary>
		/// Every mutator re-sorts after changing the list, so index 0 is always the earliest task,
		/// which is the only one the timer inspects.
		/// </summary>
		private List<BaseAppTask> _tasks; //ordinato in base all'executionDate
		private readonly AppTaskProvider _provider;
		private readonly System.Timers.Timer _timer;
		/// <summary>
		/// Holds tasks taken out of _tasks while their dialog or execution is pending; each option
		/// in the switch removes the task again.
		/// </summary>
		private List<BaseAppTask> _handledAppTasks;
		private StaTaskScheduler sta;

		public delegate AppTaskDialogResult AppTaskDialogEventHandler(object sender, AppTaskDialogEventArgs e);
		/// <summary>
		/// Static, so one handler set serves every instance; if no handler is attached the result
		/// stays null and the switch is skipped entirely.
		/// </summary>
		public static event AppTaskDialogEventHandler ShowAppTaskDialogRequest;

		public AppTaskManager()
		{
			_timer = new System.Timers.Timer();
			_timer.Elapsed += _timer_Elapsed;
			// Only one task is handled per tick, so two tasks due at the same moment are picked up
			// on consecutive ticks, at least 30 seconds apart.
			_timer.Interval = 30 * 1000;
			_handledAppTasks = new List<BaseAppTask>();
			_provider = new AppTaskProvider();
		}



		private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			BaseAppTask _currentTask = null;
			if (this._tasks.Count > 0)
			{
				_currentTask = this._tasks[0];
				if (DateTime.Now >= _currentTask.ExecutionDate && !_currentTask.IsExecuting)
				{
					// Defaults to Executing so that a failure reading the status leaves the task
					// untouched until the next tick.
					var _status = AppTaskStatus.Executing;

					try
					{
						_status = this._provider.GetStatus(_currentTask.TaskGuid.ToString());
					}
					catch (Exception ex)
					{
						Log.Write(ex);
					}

					if (_status == AppTaskStatus.Executed)
					{
						_currentTask.Status = AppTaskStatus.Executed;
						this._provider.Delete(_currentTask.TaskGuid.ToString());
						this._tasks.Remove(_currentTask);
						//se nel database non ci sono altre applicazioni che hanno preso il controllo della stessa task
						//la rimuovo da tutti gli altri client
						DataOperationsManager.OnDelete(_currentTask);
					}
					else if (_status != AppTaskStatus.Executing)
					{
						this._handledAppTasks.Add(_currentTask);
						this._tasks.Remove(_currentTask);
						DataOperationsManager.OnDelete(_currentTask);
						Action action = () =>
						{
							AppTaskDialogResult _result = null;
							// IsNotifying stops a second dialog for the same task; tasks without
							// IsNotify skip the dialog and are treated as ExecuteNow.
							if (_currentTask.IsNotify && !_currentTask.IsNotifying)
							{
								_currentTask.IsNotifying = true;
								if (ShowAppTaskDialogRequest != null)
								{
									_result = ShowAppTaskDialogRequest(this, new AppTaskDialogEventArgs(_currentTask));
								}
								_currentTask.IsNotifying = false;
							}
							else
							{
								_result = new AppTaskDialogResult { SelectedOption = AppTaskOption.ExecuteNow };
							}

							if (_result != null)
							{
								switch (_result.SelectedOption)
								{
									case AppTaskOption.ExecuteNow:
										//devo fare un update nel database
										this._provider.SetStatus(_currentTask.TaskGuid.ToString(),
											AppTaskStatus.Executing);

										//lancio l'action
										AppTaskExecuteEventArgs _executeArgs = new AppTaskExecuteEventArgs(_currentTask);
										GlobalVars.OnShowAppTaskExecuteDialogRequest(this, _executeArgs);

										// On error the stored status goes back to NotExecuted, but
										// the task is not re-added to this list.
										if (_executeArgs.Error != null)
										{
											MessageDispatcher.Show(Language.Translate(45141) + " " + _currentTask.Description
												+ "\n" + _executeArgs.Error.Message);
											Log.Write(_executeArgs.Error);
											this._provider.SetStatus(_currentTask.TaskGuid.ToString(),
												AppTaskStatus.NotExecuted);
										}
										else
										{
											_currentTask.Status = AppTaskStatus.Executed;
											// Persistent tasks stay in the store; the completion
											// action later resets their status so they can run
											// again.
											if (!_currentTask.IsPersistent)
											{
												this._provider.Delete(_currentTask.TaskGuid.ToString());
												//se nel database non ci sono altre applicazioni che hanno preso il controllo della stessa task
												//la rimuovo da tutti gli altri client
												DataOperationsManager.OnDelete(_currentTask);
											}
										}
										_handledAppTasks.Remove(_currentTask);
										break;
									// Cancel puts the task back with its unchanged ExecutionDate,
									// so it is still due and is offered again on the next tick.
									case AppTaskOption.Cancel:
										_handledAppTasks.Remove(_currentTask);
										this.AddTask(_currentTask);
										DataOperationsManager.OnCreate(_currentTask);
										break;
									case AppTaskOption.Reschedule:
										// The new date is saved before re-adding, so the re-sort
										// places the task at its new position.
										_currentTask.ExecutionDate = _result.ReScheduleDate;
										this._provider.Save(_currentTask, false);
										_handledAppTasks.Remove(_currentTask);
										this.AddTask(_currentTask);
										DataOperationsManager.OnCreate(_currentTask);
										break;
								}
							}
						};
						Action<Task> completionAction = delegate (Task task)
						{
							// task.Exception holds anything thrown inside the action, including
							// provider failures during execution.
							if (task.Exception != null)
							{
								MessageDispatcher.Show(String.Format(Language.Translate(45141) + "{0}: {1}", _currentTask.Description, task.Exception));
								Log.Write(task.Exception);
							}
							else
							{
								if (_currentTask.Status == AppTaskStatus.Executed)
								{
									if (_currentTask.IsPersistent)
									{
										// A persistent task that ran is reset to NotExecuted both
										// in memory and in the store, so it remains schedulable.
										_currentTask.Status = AppTaskStatus.NotExecuted;
										_provider.SetStatus(_currentTask.TaskGuid.ToString(), AppTaskStatus.NotExecuted);
									}
									MessageDispatcher.Show(Language.Translate(45142, _currentTask.Description,
													   _currentTask.ExecutionDate.ToString("yyyy-MM-dd HH:mm")));
								}
							}
						};

						// The dialog and the action run on a single STA thread, which UI dialogs
						// need; a new scheduler is created on every due task and disposed when it ends.
						this.sta = new StaTaskScheduler(1);
						// Captured in a local because the field is replaced on the next due task;
						// the continuation must dispose this scheduler, not a later one.
						var scheduler = this.sta;

						Task t1 = new Task(action);
						// Disposal is chained after the completion action, so the STA thread is
						// released whether or not the action failed.
						t1.ContinueWith(completionAction).ContinueWith(c => scheduler.Dispose());
						t1.Start(sta);
					}
				}
			}
		}

		public bool IsRunning
		{
			get
			{
				return this._timer.Enabled;
			}
		}

		public List<BaseAppTask> Tasks
		{
			get
			{
				return this._tasks;
			}
			set
			{
				_tasks = value;
				// A null or empty list is stored as given; only a non-empty one is re-sorted.
				if (_tasks != null && _tasks.Count > 0)
				{
					this._tasks = this._tasks.OrderBy(x => x.ExecutionDate).ToList();
				}
			}
		}

		private void _AddTask(BaseAppTask task)
		{
			if (this._tasks == null)
			{
				this._tasks = new List<BaseAppTask>();
			}
			this._tasks.Add(task);
			this._tasks = this._tasks.OrderBy(x => x.ExecutionDate).ToList();
		}

		private void _RemoveTask(BaseAppTask task)
		{
			if (this._tasks.Count > 0)
			{
				// Removes every entry with the same TaskGuid, not just the passed instance.
				this._tasks.RemoveAll(x => x.TaskGuid.Equals(task.TaskGuid));
				this._tasks = this._tasks.OrderBy(x => x.ExecutionDate).ToList();
			}
		}

		private void _UpdateTask(BaseAppTask task)
		{
			// Matches by TaskGuid and replaces the stored instance with the one passed in.
			var _taskFount = this._tasks.FirstOrDefault(x => x.TaskGuid == task.TaskGuid);

			if (_taskFount != null)
			{
				int index = this._tasks.IndexOf(_taskFount);

				if (index >= 0) {
					this._tasks[index] = task;

					//devo rimettere in ordine la lista perchè se mi cambia l'executionDate rompe tutto
					this._tasks = this._tasks.OrderBy(x => x.ExecutionDate).ToList();
				}
			}
		}

		public void AddTask(BaseAppTask task)
		{
			this._AddTask(task);
			DataOperationsManager.OnCreate(task); //non dovendo salvare sul database mi devo invocare io l'evento
		}

		public void RemoveTask(BaseAppTask task)
		{
			this._RemoveTask(task);
			DataOperationsManager.OnDelete(task);  //non dovendo salvare sul database mi devo invocare io l'evento
		}

		public void UpdateTask(BaseAppTask task)
		{
			this._UpdateTask(task);
			DataOperationsManager.OnUpdate(task);  //non dovendo salvare sul database mi devo invocare io l'evento
		}


		public void Start()
		{
			_timer.Enabled = true;
		}

		public void Stop()
		{
			_timer.Enabled = false;
		}

		public void Dispose()
		{
			_timer.Dispose();
		}


		public int GetCount(Type appTaskType)
		{
			// Compares exact runtime types, so subclasses of appTaskType are not counted.
			return _tasks.Count(x => x.GetType() == appTaskType);
		}

		public void Save(object entity)
		{
			_AddTask((BaseAppTask)entity);
		}

		public void Update(object entity)
		{
			_UpdateTask((BaseAppTask)entity);
		}

		public void Delete(object entity)
		{
			_RemoveTask((BaseAppTask)entity);
		}

		public System.Collections.IEnumerable GetList()
		{
			return _tasks;
		}

		public void ReloadList()
		{
			_tasks = _provider.GetAll();
		}
	}



	public class AppTaskDialogResult
	{
		/// <summary>
		/// Only read by the timer handler when the Reschedule option is chosen.
		/// </summary>
		public DateTime ReScheduleDate { get; set; } //da popolare quando SelectedOption == AppTaskOption.Reschedule
		public AppTaskOption SelectedOption { get; set; }


	}

	public class AppTaskDialogEventArgs : EventArgs
	{
		public AppTaskDialogEventArgs(BaseAppTask currentTask)
		{
			this.CurrentTask = currentTask;
		}

		public BaseAppTask CurrentTask { get; }
	}
}
