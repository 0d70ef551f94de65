-- The workflow database, PostgreSQL. Loaded into an empty database by start-postgres.sh.
-- Times are UTC timestamps without time zone.

-- Published workflows and templates
create table workflow (workflow_id serial primary key, name text not null unique, standard_name text unique, description text, current_ver integer not null default 0);
create table workflow_code (workflow_id integer not null, version integer not null, code text, assembly bytea, cs_script_assembly bytea, vb_script_assembly bytea, last_update timestamp not null, primary key (workflow_id, version));
create table workflow_link (workflow_id integer not null, workflow_version integer not null, object_id text, object_type integer, object_uuid uuid);
create table workflow_template (template_id serial primary key, name text not null unique, description text);
create table workflow_template_code (template_id integer primary key, code text, last_update timestamp);
create table starting_rule (rule_id serial primary key, rule_name text not null, rule_type smallint not null, action_id integer not null, is_active boolean not null default true, rule_xml text,
  description text, creation_trigger integer not null default 0, trigger_on_entry boolean not null default false, trigger_on_source_folder boolean not null default false,
  trigger_on_destination_folder boolean not null default false, trigger_on_copied_entry_source boolean not null default false);

-- Persistence: instance_state.owner_id is the workflow whose runtime runs the instance
create table instance_state (instance_id uuid primary key, state bytea, status integer not null, unlocked boolean not null, blocked boolean not null, owner_id integer,
  next_timer timestamp, last_owned_time timestamp, locked_time timestamp, workflow_type text, version integer not null default 0, must_update boolean not null default false, modified timestamp not null);
create index instance_state_owner on instance_state (owner_id);
create table completed_scope (scope_id uuid primary key, instance_id uuid not null, state bytea, owner_id integer, modified timestamp not null);
create table pending_completion (instance_completion_id bigserial primary key, instance_id uuid not null, status bigint not null, completion_time timestamp not null, workflow_id integer not null,
  completion_status integer not null, last_try_time timestamp not null, last_try_status text, next_try_time timestamp not null, state bytea);
create table instance_queue (id bigserial primary key, workflow_id integer, instance_id uuid not null, queue_name uuid not null, activity_name text, created timestamp not null, queue_type text,
  expiration_time timestamp, flags integer not null default 0, data text);

-- Tracking: one search_instance per workflow instance; the names are those of the search queries
create table index_workflow_name (workflow_id integer primary key, workflow_name text not null);
create table index_rule_name (rule_name_id serial primary key, rule_name text not null unique);
create table index_user_name (user_name_id serial primary key, user_name text not null unique);
create table search_rep (repository_id serial primary key, repository_name text not null, server_name text not null, unique (repository_name, server_name));
create table search_instance (search_id bigserial primary key, instance_id uuid not null unique, parent_instance_id uuid, workflow_id integer, version integer, workflow_rule integer, workflow_user integer, parent_workflow_id integer);
create table search_status (search_id bigint primary key, start_time timestamp, status_time timestamp, idle_time bigint not null default 0, status smallint,
  has_errors boolean not null default false, has_warnings boolean not null default false, has_informations boolean not null default false);
create table search_activity (activity_id bigserial primary key, search_id bigint not null, activity_name text not null, activity_type text, context_id uuid, parent_context_id uuid,
  start_time timestamp not null, end_time timestamp, close_status smallint not null default 0, work_time bigint);
create index search_activity_search on search_activity (search_id);
create table search_entry (search_id bigint not null, activity_name text, is_starting_entry smallint not null default 0, entry_id integer, entry_name text, entry_path text, entry_guid text, repository_id integer);
create table search_message (message_id bigserial primary key, message text);
create table search_activity_messages (search_id bigint not null, activity_id bigint, activity_name text, activity_message_type smallint, time timestamp not null, tracking_key text, message_id bigint, extension text);
create table search_parameters (search_id bigint not null, direction smallint not null, parameters text, primary key (search_id, direction));
create table search_instance_log (like search_instance including all);
create table search_status_log (like search_status including all);
create table search_activity_log (like search_activity including all);
create table search_entry_log (like search_entry including all);
create table search_activity_messages_log (like search_activity_messages including all);
create table search_parameters_log (like search_parameters including all);
-- The reports' given SQL is SQL Server's: getutcdate(), and a difference of two datetimes cast as
-- float, which is in days. The reporting view gives its times as datetime, whose difference is in days,
-- and an instance's status as the reports count it: executing (0, 2, 4, 5), finished (1) or canceled (3).
create domain datetime as timestamp;
create function getutcdate() returns datetime language sql stable as $$ select (now() at time zone 'utc')::datetime $$;
create function datetime_difference_days(datetime, datetime) returns double precision language sql immutable as $$ select extract(epoch from ($1::timestamp - $2::timestamp)) / 86400 $$;
create operator - (leftarg = datetime, rightarg = datetime, function = datetime_difference_days);
create view workflow_reporting_log_view as
  select SI.search_id as report_id, SI.instance_id, SI.workflow_id, IWN.workflow_name, SI.version, IRN.rule_name, IUN.user_name as initiator,
  case when SS.status = 6 then 1 when SS.status in (7, 8, 9) then 3 when SS.status in (10, 11) then 0 else SS.status end as status,
  SS.start_time::datetime as start_time, SS.status_time::datetime as end_time
  from search_instance SI left join search_status SS on SS.search_id = SI.search_id left join index_workflow_name IWN on IWN.workflow_id = SI.workflow_id
  left join index_rule_name IRN on IRN.rule_name_id = SI.workflow_rule left join index_user_name IUN on IUN.user_name_id = SI.workflow_user;
create table search_filter (filter_id uuid primary key, filter_name text not null, author_id text, author_name text, is_public integer not null default 0, filter_options text);

-- Business processes: bp_instance.bpi_id is the instance's search_id
create table bp_instance (bpi_id bigint primary key, bpi_name text, bpi_status text, workflow_id integer, bpi_start_date timestamp not null, bpi_end_date timestamp, bpi_flags integer not null default 0,
  bpi_due_date timestamp, bpi_avg_duration_ms bigint);
create table bp_step (bps_id bigserial primary key, bpi_id bigint not null, bps_name text, bps_report_id text, bps_start_date timestamp not null, bps_end_date timestamp, bps_active_duration_ms bigint,
  bps_due_date timestamp, bps_parent_step_id bigint, bps_instructions text, bps_flags integer not null default 0, bps_avg_duration_ms bigint, bps_resolution text);
create table bp_role (bpr_id serial primary key, workflow_id integer not null, bpr_name text not null, bpr_flags integer not null default 0, bpr_is_active boolean not null default true);
create table bp_trustee (bpt_id serial primary key, bpt_sid bytea not null unique, bpt_account_name text, bpt_display_name text, bpt_email text, bpt_flags bigint not null default 0);
create table bp_participant (bpp_id bigserial primary key, bps_id bigint not null, bpr_id integer, bpt_id integer not null, bpp_delegated_to_id bigint, bpp_delegated_from_id bigint,
  bpp_start_time timestamp not null, bpp_end_time timestamp, bpp_flags integer);
create table bp_data (bpd_id bigserial primary key, bpi_id bigint not null, bps_id bigint, bpd_type text not null, bpd_str_data text, bpd_int_data integer);
create table bp_event (bpev_id bigserial primary key, bpi_id bigint not null, event_type text not null, data1 text, data2 text, data3 text, event_time timestamp not null);
create table bp_activity_link (bpl_id bigserial primary key, bpi_id bigint not null, bpi_activity text not null, link_type integer not null, link_object_id bigint not null);

-- Server timers, wait conditions, group routing, directory user parameters
create table timer (timer_id serial primary key, timer_type smallint not null, timer_name text not null, timer_flags bigint not null default 0, timer_options text, last_run timestamp, last_run_ms bigint, last_run_msg text);
create table wait_condition (condition_id bigserial primary key, instance_id uuid not null, workflow_id integer not null, queue uuid not null, primary_entry integer, condition_type smallint,
  condition text, activity_name text, created timestamp not null);
create table wait_condition_entry (condition_id bigint not null, entry_id integer not null, repository text, type integer);
create table group_routing (routing_id text not null, group_id text not null, trustee text, last_updated timestamp, primary key (routing_id, group_id));
create table user_parameter (trustee_id uuid not null, provider_type integer not null, parameter_type integer not null, parameter_value text, primary key (trustee_id, provider_type, parameter_type));

-- Server security: the trustees (users and groups, by SID) holding rights on the workflow server
create table server_security (sid text primary key, name text, is_group boolean not null default false, permissions integer not null default 0);
create table server_security_object (sid text not null, object_id integer not null, primary key (sid, object_id));

-- Audit events of the server's workflow and template operations (who did what to which object, when, UTC)
create table audit_event (event_id bigserial primary key, event_time timestamp not null, user_name text, event_type integer not null, object_id integer not null, object_name text, object_type integer not null, object_version integer not null);

-- Server options and the options of each workflow (by option name), and the external objects
-- (attachments, web services, directories, certificates...) the options system keeps
create table server_option (option_name text primary key, option_value text);
create table workflow_option (workflow_id integer not null, option_name text not null, option_value text, primary key (workflow_id, option_name));
create table external_object (object_id serial primary key, object_name text not null, object_type integer not null, description text, object_value text, object_options integer not null default 0);

-- Custom activity assemblies the server loads at start (name and the file's path on the server)
create table custom_activity (assembly_name text primary key, assembly_path text not null);

-- Task error handlers: task errors (by the text their message holds) that the server retries
create table task_error_handler (handler_id serial primary key, error_text text not null);

-- Subscribers registered with the server and the repository connections (profiles) each one watches
create table subscriber (subscriber_id serial primary key, subscriber_name text not null unique);
create table subscriber_link (subscriber_id integer not null references subscriber on delete cascade, connection_id integer not null, primary key (subscriber_id, connection_id));
